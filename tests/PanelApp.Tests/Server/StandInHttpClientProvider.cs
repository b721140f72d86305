// Test fixture: the core's HTTP clients connect every host name to the in-process panel-server stand-in and trust
// its certificate, so requests keep the URLs the code builds and no test needs /etc/hosts.
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using CoreLibrary.Sychronization;
using PanelServerStandIn;

namespace PanelApp.Tests.Server
{
    public class StandInHttpClientProvider : IHttpClientProvider
    {
        private readonly StandInServer _server;

        public StandInHttpClientProvider(StandInServer server)
        {
            _server = server;
        }

        public HttpClient CreateHttpClient()
        {
            return new HttpClient(new SocketsHttpHandler
            {
                AllowAutoRedirect = false,
                ConnectCallback = async (context, token) =>
                {
                    var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                    await socket.ConnectAsync(IPAddress.Loopback, _server.Port, token);
                    return new NetworkStream(socket, true);
                },
                SslOptions =
                {
                    RemoteCertificateValidationCallback = (sender, certificate, chain, errors) =>
                        certificate != null && certificate.GetCertHashString() == _server.Certificate.GetCertHashString()
                }
            });
        }
    }
}
