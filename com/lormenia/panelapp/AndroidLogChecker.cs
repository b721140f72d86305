using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using CoreLibrary;

namespace com.lormenia.panelapp
{
    /// <summary>
    /// Tells the HTTP client's failures to reach a server, which are logged as information.
    /// </summary>
    public class AndroidLogChecker : ILogChecker
    {
        public bool IsOfflineException(Exception ex)
        {
            return ex is HttpRequestException || ex is WebException || ex is SocketException;
        }
    }
}
