/*
 * Disposable HTTP request that is set up from request info, accepts headers and produces a
 * response.
 */
using System;

namespace CoreLibrary.Sychronization
{
    public interface IHttpRequest : IDisposable
    {
        void Init(HttpRequestInfo info);

        IHttpResponse GetResponse();

        void SetHeader(string key, string value);
    }
}
