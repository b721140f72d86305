/*
 * Factory that hands out an HttpClient to callers.
 */
using System.Net.Http;

namespace CoreLibrary.Sychronization
{
    public interface IHttpClientProvider
    {
        HttpClient CreateHttpClient();
    }
}
