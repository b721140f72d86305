/*
 * Data filled by HttpRequestBuilder and read by Init; a null JsonContent or AuthenticationHeader
 * means no body or no header.
 */
using System.Net.Http;

namespace CoreLibrary.Sychronization
{
    public class HttpRequestInfo
    {
        public HttpMethod Method { get; set; }

        public string ServerUrl { get; set; }

        public string RestContext { get; set; }

        public string JsonContent { get; set; }

        public string AuthenticationHeader { get; set; }
    }
}
