/*
 * Tracks the device's network state by listening to Android connectivity callbacks. The
 * constructor and each callback re-query the active network and replace one static ConnectionInfo,
 * which Current returns to any caller. When a network reports both Wi-Fi and cellular transports
 * it is recorded as Wi-Fi, and a missing network, missing capabilities or any other transport
 * count as offline.
 */
using Android.Content;
using Android.Net;
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using System;

namespace com.lormenia.panelapp.utils
{
    public class NetworkManager : ConnectivityManager.NetworkCallback
    {
        /// <summary>
        /// Shared by all instances and read through Current; it starts offline with an Unknown type
        /// until the first update.
        /// </summary>
        private static ConnectionInfo connectionInfo = new ConnectionInfo { IsOnline = false, ConnectionType = ConnectionType.Unknown };
       
        /// <summary>
        /// Takes a snapshot at construction, so Current reflects the real network before any
        /// callback fires.
        /// </summary>
        public NetworkManager()
        {
            UpdateConnectionInfo();
        }

        public override void OnAvailable(Network network)
        {
            UpdateConnectionInfo();
        }
        
        public override void OnLost(Network network)
        {
            UpdateConnectionInfo();
        }
        
        public void UpdateConnectionInfo()
        {
            // The field is replaced with a new object rather than changed in place, so a reader of
            // Current gets one whole snapshot.
            connectionInfo = CreateConnectionInfo();
            ConsoleLogger.Info($"Network updated: Type={connectionInfo.ConnectionType}, IsOnline={connectionInfo.IsOnline}");
        }

        private ConnectionInfo CreateConnectionInfo()
        {
            var info = new ConnectionInfo { IsOnline = false, ConnectionType = ConnectionType.Unknown };
            
            var connectivityManager = (ConnectivityManager)MainApplication.AppContext.GetSystemService(Context.ConnectivityService);
            var network = connectivityManager.ActiveNetwork;
            // No active network yields the offline default unchanged.
            return network == null
                ? info
                : CheckCapabilities(connectivityManager.GetNetworkCapabilities(network), info);
        }

        private ConnectionInfo CheckCapabilities(NetworkCapabilities capabilities, ConnectionInfo info)
        {
            if (capabilities == null)
            {
                return info;
            }

            // Wi-Fi is checked first and cellular maps to GPRS. Any other transport, such as
            // Ethernet, falls through to the offline Unknown default.
            if (capabilities.HasTransport(TransportType.Wifi))
            {
                return new ConnectionInfo { IsOnline = true, ConnectionType = ConnectionType.Wifi };
            }
            else if (capabilities.HasTransport(TransportType.Cellular))
            {
                return new ConnectionInfo { IsOnline = true, ConnectionType = ConnectionType.GPRS };
            }
            return info;
        }

        public static ConnectionInfo Current()
        {
            return connectionInfo;
        }
    }
}
