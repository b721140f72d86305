/*
 * Static helpers: random strings from a character set via the cryptographic generator, an error
 * text built from an HTTP response, fixed date formats, re-encoding of a query string, a
 * process-wide certificate check, and forcing an https scheme. Only the certificate callback
 * leaves state behind, on ServicePointManager.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Net.Security;

namespace CoreLibrary.Utils
{
	public class MobileUtils
	{
		/// <summary>
		/// For each character, four random bytes become an unsigned int, and its remainder by the
		/// charset length picks the index. For example, 1234567 over the ten digits gives index 7,
		/// '7'. Size 0 gives an empty string; an empty charset throws on the modulo.
		/// </summary>
		public static String RandomString(int size, String charset)
        {
            var randomSeedStr = new StringBuilder();
            Char c;
            using (var random = RandomNumberGenerator.Create())
            {
                var buffer = new byte[4];
                for (int i = 0; i < size; i++)
                {
                    random.GetBytes(buffer);
                    c = charset[(int)(BitConverter.ToUInt32(buffer, 0) % (uint)charset.Length)];
                    randomSeedStr.Append(c);
                }
            }
            return randomSeedStr.ToString();
        }

        public static String RandomAlphaNumeric(int size)
        {
            var charset = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            return RandomString(size, charset);
        }
        public static String RandomNumeric(int size)
        {
            return RandomString(size, "0123456789");
        }
        public static String RandomUpperCaseAlpha(int size)
        {
            return RandomString(size, "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
        }
        
        /// <summary>
        /// Produces the message, a newline, then text such as Response[NotFound]: Not Found,
        /// because the status enum prints as its name.
        /// </summary>
        public static string GetResponseCodeErrorMessage(string message, HttpWebResponse response)
        {
            var messageString = new StringBuilder();
            messageString.Append(message);
            messageString.Append("\n");
            messageString.Append("Response[");
            messageString.Append(response.StatusCode);
            messageString.Append("]: ");
            messageString.Append(response.StatusDescription);
            return messageString.ToString();
        }

        /// <summary>
        /// "s" gives the sortable yyyy-MM-ddTHH:mm:ss form, and "zzz" appends an offset such as
        /// +09:00.
        /// </summary>
        public static String DateTimeToServerString(DateTime dateTime)
        {
            return dateTime.ToString("s") + dateTime.ToString("zzz");
        }

		/// <summary>
		/// The value is not converted; it is written as given, followed by the literal -0:00.
		/// </summary>
		public static String DateTimeToUtcString(DateTime dateTime)
		{
			return dateTime.ToString("s") + "-0:00";
		}

		/// <summary>
		/// Parses the query and rebuilds it with each key and value URL-encoded. For example, b=x y
		/// becomes b=x+y, and a=1&amp;a=2 merges into a=1%2c2. A part without '=' gets a null key,
		/// so only its encoded text is written.
		/// </summary>
		public static String ConvertToEncodedQueryString(String queryString)
		{
			var parsedQueryString = HttpUtility.ParseQueryString(queryString);
			var encodedQueryString = new StringBuilder();
			var first = true; 
			foreach (var key in parsedQueryString.AllKeys)
			{
				if (first){
					first = false;
				}else{
					encodedQueryString.Append("&");
				}
				var value = "";
				try{
					value = parsedQueryString.Get(key);
					if (String.IsNullOrEmpty(value))
					{
						value = "";
					}
				}catch(Exception e){}
				if (key != null)
				{
					encodedQueryString.Append(HttpUtility.UrlEncode(key)).Append("=");
				}
				encodedQueryString.Append(HttpUtility.UrlEncode(value));
			}
			return encodedQueryString.ToString();
		}                  

		/// <summary>
		/// Installs a certificate validation callback
		/// that validates SSL Poicy Errors
		/// </summary>
		public static void FixCertificateIssue()
		{
			// Replaces any earlier callback for connections made through ServicePointManager in
			// this process.
			ServicePointManager.ServerCertificateValidationCallback = OnCertificateValidationCallBack;
		}

		/// <summary>
		/// Validates SSL Poicy Errors and only returns true if 
		/// no errors are found
		/// </summary>
		/// <param name="certificate">certificate received from delegate(X509Certificate2)certificate</param>
		/// <param name="chain">chain recieved from delegate(X509Chain)chain</param>
		/// <param name="sslPolicyErrors">sslPolicyErrors recieved from delegate(SslPolicyErrors)sslPolicyErrors</param>
		/// <returns>Evaluation result </returns>
		private static bool OnCertificateValidationCallBack(
			object sender,
			X509Certificate certificate,
			X509Chain chain,
			SslPolicyErrors sslPolicyErrors)
		{
			// no validation error
			return sslPolicyErrors == SslPolicyErrors.None;
		}

        public static bool UpdateSecureUrlScheme(ref string url)
        {
            string httpsString = Uri.UriSchemeHttps + "://";
            string httpString = Uri.UriSchemeHttp + "://";

            // update https prefix hasn't been modified 
            return string.IsNullOrEmpty(url.Trim()) || url.StartsWith(httpsString, StringComparison.OrdinalIgnoreCase) ? false :
                (url.StartsWith(httpString, StringComparison.OrdinalIgnoreCase) ? (url = httpsString + url.Substring(httpString.Length)) :
                (url = httpsString + url)).Length > 0;
        }
	}

}
