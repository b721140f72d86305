/*
 * Fluent builder. Start creates an instance that collects the method, server URL, rest context,
 * JSON body and authentication value into one HttpRequestInfo. Build then passes that info to a
 * request object from the registered IHttpRequestProvider.
 */
using CoreLibrary.App;

namespace CoreLibrary.Sychronization
{
    public class HttpRequestBuilder
    {
        private HttpRequestInfo _info;
        private IHttpRequest _request;

        public static HttpRequestBuilder Start()
        {
            return new HttpRequestBuilder();
        }

        private HttpRequestBuilder()
        {
            _info = new HttpRequestInfo();
            // The request object is taken from the service locator when the builder is
            // constructed, so the provider must be registered before Start is called.
            _request = PanelMobile.Instance.GetService<IHttpRequestProvider>().CreateRequest();
        }

        public HttpRequestBuilder Get()
        {
            _info.Method = System.Net.Http.HttpMethod.Get;
            return this;
        }

        public HttpRequestBuilder Post()
        {
            _info.Method = System.Net.Http.HttpMethod.Post;
            return this;
        }

        public HttpRequestBuilder ServerUrl(string server)
        {
            _info.ServerUrl = server;
            return this;
        }

        public HttpRequestBuilder RestContext(string rest)
        {
            _info.RestContext = rest;
            return this;
        }

        public HttpRequestBuilder JsonContent(string content)
        {
            _info.JsonContent = content;
            return this;
        }

        public HttpRequestBuilder AuthenticationHeader(string ticket)
        {
            _info.AuthenticationHeader = ticket;
            return this;
        }

        public IHttpRequest Build()
        {
            // Init reads the info at this point, so setters called after Build do not reach the
            // request already returned.
            _request.Init(_info);
            return _request;
        }
    }
}
