/*
 * Wraps an HttpResponseMessage behind IHttpResponse, reading its body synchronously as text or
 * JSON and building error text from the status and, for a 500, the body. Disposing the wrapper
 * disposes the wrapped response.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace CoreLibrary.Sychronization
{
    public class DefaultHttpResponse : IHttpResponse, IDisposable
    {
        private HttpResponseMessage _response;

        public DefaultHttpResponse(HttpResponseMessage response)
        {
            _response = response;
        }

        public HttpStatusCode StatusCode
        {
            get { return _response.StatusCode; }
        }

        public void Dispose()
        {
            if (_response != null)
            {
                _response.Dispose();
            }
        }

        public string ReadAsString()
        {
            // .Result blocks the calling thread until the whole body has been read.
            return _response.Content.ReadAsStringAsync().Result;
        }

        public T ReadAsJson<T>()
        {
            var content = ReadAsString();
            // Uses Json.NET's default settings to map the text onto T.
            return JsonConvert.DeserializeObject<T>(content);
        }

        public string GetHeader(string key)
        {
            IEnumerable<string> values;
            // Searches only the response headers, not _response.Content.Headers, and returns the
            // first of several values, or null if the header is absent.
            if (_response.Headers.TryGetValues(key, out values))
            {
                return values.First();
            }
            return null;
        }

        public string GetErrorMessage(string customMessage)
        {
            var builder = new StringBuilder();

            builder.AppendLine(customMessage);
            // Example: "Sync failed" with a 500 and reason "Internal Server Error" gives "Sync
            // failed", a newline, then "Response[500]: Internal Server Error".
            builder.AppendFormat("Response[{0}]: {1}", (int) _response.StatusCode, _response.ReasonPhrase);

            // Only a 500 response has its body appended, on a new line.
            if (_response.StatusCode == HttpStatusCode.InternalServerError)
            {
                var content = _response.Content.ReadAsStringAsync().Result;
                if (!string.IsNullOrEmpty(content))
                {
                    // The pattern is a literal backslash-r-backslash-n pair, as written escaped
                    // inside JSON text, not a real line break.
                    content = content.Replace("\\r\\n", " ");
                    builder.AppendLine().Append(content);
                }
            }

            return builder.ToString();
        }
    }
}
