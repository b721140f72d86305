/*
 * Encrypts and decrypts end-user credentials and computes Base64 MD5 digests. A MobileEndUser goes
 * to JSON through Json.NET, is encrypted with Triple DES and is Base64-encoded, and the reverse
 * path decodes, decrypts and deserializes. Each encrypt or decrypt builds a fresh cipher from
 * SetUp and clears it afterwards, so calls share no cipher state.
 */
using System;
using System.Security;
using System.Text;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Lormenia.Capi.Mobile.Common.Model;
using System.IO;

namespace Lormenia.Capi.Mobile.Common.Utils
{
    public static class SecurityUtil
    {
        public static string SerializeMobileEndUser(MobileEndUser mobileEndUser)
        {
            var serialized = JsonConvert.SerializeObject(mobileEndUser);
            return Encrypt(serialized);
        }

        public static MobileEndUser DeserializeMobileEndUser(string mobileEndUser)
        {
            // Null or empty input yields null instead of an exception; any other text must be
            // ciphertext produced by SerializeMobileEndUser, or a SecurityException follows.
            if (string.IsNullOrEmpty(mobileEndUser))
                return null;

            var serialized = Decrypt(mobileEndUser);
            return JsonConvert.DeserializeObject<MobileEndUser>(serialized);
        }

        private static string Encrypt(string value)
        {
            try
            {
                var algorithm = SetUp();
                byte[] transformed;
                var bytes = Encoding.UTF8.GetBytes(value);
                try
                {
                    var transform = algorithm.CreateEncryptor();
                    transformed = transform.TransformFinalBlock(bytes, 0, bytes.Length);
                }
                finally
                {
                    // Clear runs in finally so the key material is wiped even when the transform
                    // throws.
                    algorithm.Clear();
                }
                return Convert.ToBase64String(transformed);
            }
            catch (Exception)
            {
                throw new SecurityException();
            }
        }

        private static string Decrypt(string value)
        {
            try
            {
                var algorithm = SetUp();
                byte[] transformed;
                // Malformed Base64 throws FormatException here, and the catch below turns it into
                // a SecurityException, as it does for bad padding after decryption.
                var bytes = Convert.FromBase64String(value);
                try
                {
                    var transform = algorithm.CreateDecryptor();
                    transformed = transform.TransformFinalBlock(bytes, 0, bytes.Length);
                }
                finally
                {
                    algorithm.Clear();
                }
                return Encoding.UTF8.GetString(transformed);
            }
            catch (Exception)
            {
                throw new SecurityException();
            }
        }

        private static TripleDESCryptoServiceProvider SetUp()
        {
            var hashMd5Provider = new MD5CryptoServiceProvider();
            // The key is the 16-byte MD5 digest of the shared constant, so the encryptor and
            // decryptor derive the same key on every call.
            byte[] hashedKey = hashMd5Provider.ComputeHash(Encoding.UTF8.GetBytes(CommonConstants.SharedEncryptionKey));
            hashMd5Provider.Clear();

            // ECB mode uses no IV, so the provider's generated IV has no effect, and PKCS7 padding
            // lets input of any length round-trip.
            var tdesAlgorithm = new TripleDESCryptoServiceProvider
            {
                Key = hashedKey,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            return tdesAlgorithm;
        }

        /// <summary>
        /// Encodes the text as UTF-8 first, so the same text always gives the same digest on every
        /// platform.
        /// </summary>
        public static string CreateMd5Hash(string data)
        {
            return CreateMd5Hash(Encoding.UTF8.GetBytes(data));
        }

        public static string CreateMd5Hash(byte[] bytes)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(bytes));
            }
        }

        /// <summary>
        /// Streams the file into the hash instead of loading it whole; a missing file throws from
        /// File.OpenRead.
        /// </summary>
        public static string CreateMd5HashFromFile(string filename)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(filename))
                {
                    return System.Convert.ToBase64String(md5.ComputeHash(stream));
                }
            }
        }
    }
}
