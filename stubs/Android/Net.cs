// Stand-in for the Android platform: Android.Net (Uri, connectivity with network callbacks) and Android.Net.Wifi.
// The phone's network (Wi-Fi, cellular or none) is set by the host; callbacks hear of each change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using StandIn;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _value;
        private Uri(string value) { _value = value; }
        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);
        public override string ToString() => _value;
    }

    public enum TransportType { Cellular = 0, Wifi = 1 }
    public enum NetCapability { Internet = 12 }

    public sealed class Network : Java.Lang.Object
    {
        internal Network(TransportType transport) { Transport = transport; }
        internal TransportType Transport { get; }
    }

    public sealed class NetworkCapabilities : Java.Lang.Object
    {
        private readonly TransportType _transport;
        internal NetworkCapabilities(TransportType transport) { _transport = transport; }
        public bool HasTransport(TransportType transportType) => transportType == _transport;
    }

    public sealed class NetworkRequest : Java.Lang.Object
    {
        private NetworkRequest() { }

        public sealed class Builder : Java.Lang.Object
        {
            /// <summary>
            /// The capability is ignored, so a callback registered with this request hears every
            /// network change, just like the default callback.
            /// </summary>
            public Builder AddCapability(NetCapability capability) => this;
            public NetworkRequest Build() => new NetworkRequest();
        }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        private readonly List<NetworkCallback> _callbacks = new List<NetworkCallback>();
        internal ConnectivityManager() { ActiveNetwork = new Network(TransportType.Wifi); }

        public Network ActiveNetwork { get; private set; }
        public NetworkCapabilities GetNetworkCapabilities(Network network) => network == null ? null : new NetworkCapabilities(network.Transport);
        public void RegisterDefaultNetworkCallback(NetworkCallback callback) => Register(callback);
        public void RegisterNetworkCallback(NetworkRequest request, NetworkCallback callback) => Register(callback);

        private void Register(NetworkCallback callback)
        {
            lock (_callbacks) _callbacks.Add(callback);
            var network = ActiveNetwork;
            if (network != null) Task.Run(() => callback.OnAvailable(network));
        }

        // The phone changes network (null: offline); callbacks run on the connectivity thread.
        internal void Switch(TransportType? transport)
        {
            var old = ActiveNetwork;
            if (old?.Transport == transport) return;
            ActiveNetwork = transport == null ? null : new Network(transport.Value);
            NetworkCallback[] callbacks;
            lock (_callbacks) callbacks = _callbacks.ToArray();
            foreach (var c in callbacks)
            {
                try
                {
                    if (ActiveNetwork != null) c.OnAvailable(ActiveNetwork);
                    if (old != null) c.OnLost(old);
                }
                catch (Exception e) { Phone.Crash(e); }
            }
        }

        public class NetworkCallback : Java.Lang.Object
        {
            public virtual void OnAvailable(Network network) { }
            public virtual void OnLost(Network network) { }
        }
    }
}

namespace Android.Net.Wifi
{
    public enum WifiState { Disabled = 1, Enabled = 3 }

    public sealed class WifiInfo : Java.Lang.Object
    {
        // Since Android 6 apps are given this fixed address instead of the real one.
        public string MacAddress => "02:00:00:00:00:00";
    }

    public sealed class WifiManager : Java.Lang.Object
    {
        internal WifiManager() { }
        public WifiInfo ConnectionInfo => new WifiInfo();
        /// <summary>
        /// The state comes from the active network, so Wi-Fi reads as disabled whenever the phone
        /// is offline or on cellular. Android reports the radio's own state.
        /// </summary>
        public WifiState WifiState => Phone.Connectivity.ActiveNetwork?.Transport == TransportType.Wifi ? WifiState.Enabled : WifiState.Disabled;
        // Apps may no longer switch Wi-Fi (Android 10): the call is refused.
        public bool SetWifiEnabled(bool enabled) => false;
    }
}
