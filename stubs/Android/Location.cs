// Stand-in for the Android platform: Android.Locations (GPS fixes given to the host, listeners, proximity
// alerts fired by great-circle distance), Android.Bluetooth and Android.Bluetooth.LE (BLE scans whose filters
// match the beacons the host puts in range: iBeacon manufacturer data).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using StandIn;

namespace Android.Locations
{
    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
    }

    // A GPS fix (the phone's only provider).
    public class Location : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        // Great-circle distance in metres (results[0]); the app asks for no bearing.
        public static void DistanceBetween(double startLatitude, double startLongitude, double endLatitude, double endLongitude, float[] results)
        {
            if (results == null || results.Length < 1) throw new ArgumentException("results is null or has length < 1");
            // This uses a spherical formula with a mean earth radius, so distances differ slightly
            // from Android's, which works on the WGS84 ellipsoid. results[1] and results[2] are
            // left untouched even when present, where Android writes bearings.
            double rad = Math.PI / 180, p1 = startLatitude * rad, p2 = endLatitude * rad, dl = (endLongitude - startLongitude) * rad;
            double h = Math.Pow(Math.Sin((p2 - p1) / 2), 2) + Math.Cos(p1) * Math.Cos(p2) * Math.Pow(Math.Sin(dl / 2), 2);
            results[0] = (float)(2 * 6371008.8 * Math.Asin(Math.Min(1, Math.Sqrt(h))));
        }
    }

    public sealed class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string KeyProximityEntering = "entering";

        // The app's alerts never expire (expiration -1).
        private sealed class Alert { public double Lat, Lng; public float Radius; public PendingIntent Intent; public bool? Inside; }

        private readonly List<ILocationListener> _listeners = new List<ILocationListener>();
        private readonly List<Alert> _alerts = new List<Alert>();
        internal Location LastFix;
        internal LocationManager() { }

        public bool IsProviderEnabled(string provider) => provider == GpsProvider;

        /// <summary>
        /// minTimeMs and minDistanceM are ignored, so every fix reaches every listener. A listener
        /// registered twice is kept twice and hears each fix twice, where Android replaces the
        /// earlier request. Unlike Android, the last fix is also posted to the new listener at
        /// once.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
        {
            lock (_listeners) _listeners.Add(listener);
            var fix = LastFix;
            if (fix != null) Phone.Post(() => listener.OnLocationChanged(fix));
        }

        public void RemoveUpdates(ILocationListener listener) { lock (_listeners) _listeners.Remove(listener); }

        public void AddProximityAlert(double latitude, double longitude, float radius, long expiration, PendingIntent intent)
        {
            var alert = new Alert { Lat = latitude, Lng = longitude, Radius = radius, Intent = intent };
            lock (_alerts) { _alerts.RemoveAll(a => a.Intent == intent); _alerts.Add(alert); }
            // The receiver keeps getting fixes while it stands still: the alert is checked against the last one.
            var fix = LastFix;
            if (fix != null) Phone.Post(() => Check(alert, fix));
        }

        public void RemoveProximityAlert(PendingIntent intent) { lock (_alerts) _alerts.RemoveAll(a => a.Intent == intent); }

        // A GPS fix from the host.
        internal void Deliver(Location fix)
        {
            LastFix = fix;
            ILocationListener[] listeners;
            Alert[] alerts;
            lock (_listeners) listeners = _listeners.ToArray();
            lock (_alerts) alerts = _alerts.ToArray();
            foreach (var l in listeners) Phone.Post(() => l.OnLocationChanged(fix));
            foreach (var a in alerts) Phone.Post(() => Check(a, fix));
        }

        private void Check(Alert a, Location fix)
        {
            lock (_alerts) if (!_alerts.Contains(a)) return;
            var d = new float[1];
            Location.DistanceBetween(a.Lat, a.Lng, fix.Latitude, fix.Longitude, d);
            bool inside = d[0] <= a.Radius;
            bool changed = a.Inside == null ? inside : a.Inside != inside;
            a.Inside = inside;
            if (changed) a.Intent.Send(new Intent().PutExtra(KeyProximityEntering, inside));
        }
    }
}

namespace Android.Bluetooth
{
    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        private readonly LE.BluetoothLeScanner _scanner = new LE.BluetoothLeScanner();
        private BluetoothAdapter() { }
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();
        public bool IsEnabled { get; private set; } = true;
        // Android gives no scanner while Bluetooth is off.
        public LE.BluetoothLeScanner BluetoothLeScanner => IsEnabled ? _scanner : null;

        // The user switches Bluetooth; switching it off ends running scans.
        internal void Switch(bool on)
        {
            IsEnabled = on;
            if (!on) _scanner.StopAll();
        }
    }
}

namespace Android.Bluetooth.LE
{
    [Flags]
    public enum ScanCallbackType { FirstMatch = 2, MatchLost = 4 }

    public sealed class ScanRecord : Java.Lang.Object
    {
        private readonly int _manufacturerId;
        private readonly byte[] _data;
        internal ScanRecord(int manufacturerId, byte[] data) { _manufacturerId = manufacturerId; _data = data; }
        public byte[] GetManufacturerSpecificData(int manufacturerId) => manufacturerId == _manufacturerId ? (byte[])_data.Clone() : null;
    }

    public sealed class ScanResult : Java.Lang.Object
    {
        internal ScanResult(ScanRecord record) { ScanRecord = record; }
        public ScanRecord ScanRecord { get; }
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result) { }
    }

    public sealed class ScanFilter : Java.Lang.Object
    {
        internal int ManufacturerId;
        internal byte[] Data, Mask;

        // Android's match: every byte of the filter's data, under its mask, equals the advertised byte.
        internal bool Matches(int manufacturerId, byte[] data)
        {
            if (manufacturerId != ManufacturerId || data.Length < Data.Length) return false;
            for (int i = 0; i < Data.Length; i++)
                if ((data[i] & Mask[i]) != (Data[i] & Mask[i])) return false;
            return true;
        }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly ScanFilter _filter = new ScanFilter();
            public Builder SetManufacturerData(int manufacturerId, byte[] manufacturerData, byte[] manufacturerDataMask)
            {
                // A null mask throws NullReferenceException here, while Android accepts it and
                // then compares the data bytes exactly.
                if (manufacturerDataMask.Length != manufacturerData.Length) throw new ArgumentException("size mismatch for manufacturerData and manufacturerDataMask");
                _filter.ManufacturerId = manufacturerId; _filter.Data = manufacturerData; _filter.Mask = manufacturerDataMask;
                return this;
            }
            public ScanFilter Build() => _filter;
        }
    }

    public sealed class ScanSettings : Java.Lang.Object
    {
        /// <summary>
        /// This stays zero unless set, and then Report never delivers a result. Android's default,
        /// all matches, reports every advertisement, and this stub has no such type.
        /// </summary>
        internal ScanCallbackType CallbackType;

        public sealed class Builder : Java.Lang.Object
        {
            private readonly ScanSettings _settings = new ScanSettings();
            public Builder SetCallbackType(ScanCallbackType callbackType) { _settings.CallbackType = callbackType; return this; }
            public ScanSettings Build() => _settings;
        }
    }

    public sealed class BluetoothLeScanner : Java.Lang.Object
    {
        private sealed class Scan { public ScanCallback Callback; public ScanFilter[] Filters; public ScanSettings Settings; public HashSet<string> Seen = new HashSet<string>(); }
        private readonly List<Scan> _scans = new List<Scan>();
        internal BluetoothLeScanner() { }

        public void StartScan(IList<ScanFilter> filters, ScanSettings settings, ScanCallback callback)
        {
            var scan = new Scan { Callback = callback, Filters = filters.ToArray(), Settings = settings };
            lock (_scans)
            {
                // A second start with the same callback is dropped silently, where Android reports
                // it through OnScanFailed. A null filter list throws above, while Android takes it
                // as no filter.
                if (_scans.Any(s => s.Callback == callback)) return;
                _scans.Add(scan);
            }
            foreach (var beacon in Phone.Beacons.ToArray()) Report(scan, beacon, true);
        }

        public void StopScan(ScanCallback callback) { lock (_scans) _scans.RemoveAll(s => s.Callback == callback); }
        internal void StopAll() { lock (_scans) _scans.Clear(); }

        // A beacon (iBeacon advertisement: Apple's company id 0x004C, type 0x02 0x15, UUID, major, minor, power) comes or goes.
        internal void Beacon(string beacon, bool inRange)
        {
            Scan[] scans;
            lock (_scans) scans = _scans.ToArray();
            foreach (var s in scans) Report(s, beacon, inRange);
        }

        private void Report(Scan scan, string beacon, bool inRange)
        {
            var parts = beacon.Split(' ');
            var data = new byte[] { 0x02, 0x15 }.Concat(Guid.Parse(parts[0]).ToByteArray(true))
                .Concat(Big(ushort.Parse(parts[1]))).Concat(Big(ushort.Parse(parts[2]))).Concat(new byte[] { 0xC5 }).ToArray();
            if (scan.Filters.Length > 0 && !scan.Filters.Any(f => f.Matches(0x004C, data))) return;
            if (inRange ? !scan.Seen.Add(beacon) : !scan.Seen.Remove(beacon)) return;
            var type = inRange ? ScanCallbackType.FirstMatch : ScanCallbackType.MatchLost;
            if (!scan.Settings.CallbackType.HasFlag(type)) return;
            var result = new ScanResult(new ScanRecord(0x004C, data));
            Phone.Post(() => scan.Callback.OnScanResult(type, result));
        }

        private static byte[] Big(ushort v) => new[] { (byte)(v >> 8), (byte)v };
    }
}
