/*
 * Returns a new DefaultHttpRequest that is not yet initialized; HttpRequestBuilder.Build
 * initializes it.
 */
using CoreLibrary.App;

namespace CoreLibrary.Sychronization
{
    public class DefaultHttpRequestProvider : IHttpRequestProvider
    {
        public IHttpRequest CreateRequest()
        {
            return new DefaultHttpRequest();
        }
    }
}
