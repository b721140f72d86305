/*
 * Disposable HTTP response that exposes the status code, the body as text or as deserialised JSON,
 * header lookup, and an error message built around caller-supplied text.
 */
using System;
using System.Net;

namespace CoreLibrary.Sychronization
{
    public interface IHttpResponse : IDisposable
    {
        HttpStatusCode StatusCode { get; }
        string ReadAsString();

		T ReadAsJson<T>();

        string GetHeader(string key);

	    string GetErrorMessage(string customMessage);
    }
}
