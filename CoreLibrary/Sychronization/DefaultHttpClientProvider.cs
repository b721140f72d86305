/*
 * Gives each request a new HttpClient whose handler follows redirects only if the public
 * AllowAutoRedirection field was set first.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace CoreLibrary.Sychronization
{
    public class DefaultHttpClientProvider : IHttpClientProvider
    {
        public bool AllowAutoRedirection;

        public virtual HttpClient CreateHttpClient()
        {
            return new HttpClient(new HttpClientHandler
            {
                AllowAutoRedirect = AllowAutoRedirection
            });
        }
    }
}
