/*
 * Wraps one HTTP exchange. Init builds an HttpRequestMessage from an HttpRequestInfo and gets a
 * new HttpClient from the registered IHttpClientProvider. GetResponse sends the message and wraps
 * the reply, and Dispose releases both objects. Init must run before SetHeader or GetResponse,
 * because both use the fields it sets.
 */
using CoreLibrary.App;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;

namespace CoreLibrary.Sychronization
{
    public class DefaultHttpRequest : IHttpRequest, IDisposable
    {
        private HttpClient _httpClient;
        private HttpRequestMessage _request;

        public void Dispose()
        {
            if (_request != null)
            {
                _request.Dispose();
            }
            if (_httpClient != null)
            {
                _httpClient.Dispose();
            }
        }

        public void SetHeader(string key, string value)
        {
            _request.Headers.Add(key, value);
        }

        public void Init(HttpRequestInfo info)
        {
            _httpClient = PanelMobile.Instance.GetService<IHttpClientProvider>().CreateHttpClient();
            _request = new HttpRequestMessage();
            _request.Method = info.Method;
            // The server URL and the rest context are joined with one slash, so a server X and a
            // context Y become X/Y. A trailing slash on the server would give a double slash.
            _request.RequestUri = new Uri(string.Format("{0}/{1}", info.ServerUrl, info.RestContext));

            if (info.JsonContent != null)
            {
                _request.Content = new StringContent(info.JsonContent, Encoding.UTF8, "application/json");
            }

            if (info.AuthenticationHeader != null)
            {
                _request.Headers.Add("X-Lormenia-Authentication", info.AuthenticationHeader);
            }
        }

        public IHttpResponse GetResponse()
        {
            // The code waits on SendAsync through Result, so the calling thread blocks and a
            // failure arrives as an AggregateException. BaseSyncTask.Sync unwraps it when it
            // raises TaskErrored.
            return new DefaultHttpResponse(_httpClient.SendAsync(_request).Result);
        }
    }
}
