/*
 * Holds the row id, skip reason and failure for a task event, and maps the failure to an HTTP
 * status code for handlers.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using CoreLibrary.App;
using CoreLibrary.Http;

namespace CoreLibrary.Sychronization.Task
{
    public class SyncTaskEventArgs : EventArgs
    {
        public Exception FailedExcpetion { get; set; }

        public int InfoId { get; set; }

        public SyncSkipReason SkipReason { get; set; }

        public HttpStatusCode GetResponseCode()
        {
            bool ignore;
            return GetResponseCode(out ignore);
        }

        /// <summary>
        /// isHttpError stays true only for the exception shapes recognised below. Any other case
        /// falls back to InternalServerError with isHttpError false.
        /// </summary>
        public HttpStatusCode GetResponseCode(out bool isHttpError)
        {
            isHttpError = true;

            // With no failure, as on start, end or skip events, the method also returns
            // InternalServerError, so isHttpError is what separates it from a real 500.
            if (FailedExcpetion == null)
            {
                isHttpError = false;
                return HttpStatusCode.InternalServerError;
            }

            if (FailedExcpetion is PanelMobileSynchronizationException)
            {
                return ((PanelMobileSynchronizationException)FailedExcpetion).ResponseCode;
            }

            // A TaskCanceledException nested one level inside the failure is treated as a timeout
            // and gives 408 RequestTimeout.
            if (FailedExcpetion.InnerException is TaskCanceledException)
            {
                return HttpStatusCode.RequestTimeout;
            }

            var webException = FailedExcpetion as WebException;
            if (webException != null)
            {
                var innerException = webException.InnerException;
                if (innerException is SocketException)
                {
                    var socketException = (SocketException) innerException;
                    // A socket timeout under a WebException maps to 502 BadGateway, not 408. Other
                    // socket errors fall through to the fallback.
                    if (socketException.SocketErrorCode == SocketError.TimedOut)
                    {
                        return HttpStatusCode.BadGateway;
                    }
                }
                else
                {
                    if (webException.Status == WebExceptionStatus.ProtocolError) 
                    {
                        // With ProtocolError the server did reply, so its own status is returned;
                        // a 404 response, for example, gives NotFound.
                        return ((HttpWebResponse)(webException.Response)).StatusCode;
                    } else if (webException.Status == WebExceptionStatus.Timeout)
                    {
                        return HttpStatusCode.RequestTimeout;
                    }
                }
            }
            else if (FailedExcpetion is UriFormatException)
            {
                // A malformed server URL is also reported as 502 BadGateway.
                return HttpStatusCode.BadGateway;
            }


            isHttpError = false;
            return HttpStatusCode.InternalServerError;
        }
    }
}
