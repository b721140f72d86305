/*
 * Gzip-compresses a string's UTF-8 bytes and decompresses them back, and reads text files from the
 * app's bundled assets.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using CoreLibrary.App;

namespace com.lormenia.panelapp
{
    public class AndroidFileManager : IFileManager
    {
        public byte[] ZipString(string input, Action<string> fileSavedAction = null)
        {
            using (var output = new MemoryStream())
            {
                // The gzip stream must be disposed before ToArray so its final block and trailer
                // are flushed into output; reading output inside this using would give truncated
                // data.
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    var bytes = Encoding.UTF8.GetBytes(input);
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return output.ToArray();
            }
        }

        public string Unzip(byte[] bytes)
        {
            // Bytes that are not valid gzip data throw while being read.
            using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public string ReadAssetFile(string filename)
        {
            // StreamReader's default UTF-8 decoding is used for the asset.
            using (var reader = new StreamReader(MainApplication.AppContext.Assets.Open(filename)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
