/*
 * Factory that hands out platform HTTP request objects to the sync code.
 */
using CoreLibrary.Sychronization;

namespace CoreLibrary.App
{
    public interface IHttpRequestProvider
    {
        IHttpRequest CreateRequest();
    }
}
