/*
 * Sync exception that can carry the HTTP status of the failed response; with the message-only
 * constructor ResponseCode stays 0, the default of HttpStatusCode.
 */
using System.Net;
using CoreLibrary.App;

namespace CoreLibrary.Http
{
    public class PanelMobileSynchronizationException : PanelMobileException
    {
        public HttpStatusCode ResponseCode { get; }

        public PanelMobileSynchronizationException(string message) : base(message)
        {
        }

        public PanelMobileSynchronizationException(string message, HttpStatusCode responseCode) : base(message)
        {
            ResponseCode = responseCode;
        }
    }
}
