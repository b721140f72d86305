/*
 * Implements BaseLocationManager on Android. GPS fixes go through GpsListener to OnGpsUpdate,
 * geofence proximity alerts reach GeofenceReceiver as broadcasts, and beacon sightings are matched
 * in BeaconScanCallback, so both entry paths end in OnLocationEntered or OnLocationExit. Geofence
 * state is two dictionaries keyed by location id and guarded by a lock on _geofences. _beacons
 * holds the list being scanned and _beaconsInRange the ids currently seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.Locations;
using CoreLibrary.App;
using CoreLibrary.Geofencing;
using Location = CoreLibrary.Data.Model.Location;

namespace com.lormenia.panelapp
{
    /// <summary>
    /// Watches the device's location on Android's own APIs: GPS updates, one proximity alert per geofence and a
    /// BLE scan with one iBeacon filter per beacon location.
    /// </summary>
    public class AndroidLocationManager : BaseLocationManager
    {
        private const string ExtraLocationId = "locationId";
        /// <summary>
        /// Bluetooth company id whose manufacturer data the beacon filters and the scan callback
        /// read.
        /// </summary>
        private const int AppleManufacturerId = 0x004C;

        private readonly GpsListener _gpsListener;
        private readonly BeaconScanCallback _scanCallback;
        /// <summary>
        /// Maps each registered location id to the PendingIntent its alert was added with, which is
        /// what RemoveProximityAlert needs.
        /// </summary>
        private readonly Dictionary<int, PendingIntent> _geofences = new Dictionary<int, PendingIntent>();
        /// <summary>
        /// Keeps the registered Location for each id so ResetGeofences can compare coordinates and
        /// radius.
        /// </summary>
        private readonly Dictionary<int, Location> _geofenceLocations = new Dictionary<int, Location>();
        private List<Location> _beacons = new List<Location>();
        /// <summary>
        /// Add and Remove report whether membership changed, and that decides whether an entry or
        /// exit event fires.
        /// </summary>
        private readonly HashSet<int> _beaconsInRange = new HashSet<int>();

        public AndroidLocationManager()
        {
            _gpsListener = new GpsListener(this);
            _scanCallback = new BeaconScanCallback(this);
        }

        /// <summary>Android allows 100 registered geofences per app.</summary>
        public override int DesiredNumberOfLocations => 100;

        /// <summary>
        /// Looked up from the application context on every use.
        /// </summary>
        private static LocationManager LocationService =>
            (LocationManager)MainApplication.AppContext.GetSystemService(Context.LocationService);

        public override void StartGpsUpdates()
        {
            // Removing first leaves exactly one registration when this is called again.
            LocationService.RemoveUpdates(_gpsListener);
            // A minimum time and distance of 0 ask for every fix the GPS provider delivers.
            LocationService.RequestLocationUpdates(LocationManager.GpsProvider, 0, 0, _gpsListener);
        }

        public override void StopGpsUpdates()
        {
            LocationService.RemoveUpdates(_gpsListener);
        }

        public override void StartGeofences(List<Location> geofenceLocations)
        {
            lock (_geofences)
            {
                // Ids already registered are skipped, so a repeated location keeps its old alert
                // even if its coordinates changed; ResetGeofences handles such changes.
                foreach (var location in geofenceLocations.Where(l => !_geofences.ContainsKey(l.LocationId)))
                {
                    var intent = new Intent(MainApplication.AppContext, typeof(GeofenceReceiver)).PutExtra(ExtraLocationId, location.LocationId);
                    // Using the location id as request code keeps each PendingIntent distinct;
                    // with one shared code, UpdateCurrent would leave every alert on one intent
                    // carrying the last id's extra.
                    var pendingIntent = PendingIntent.GetBroadcast(MainApplication.AppContext, location.LocationId, intent, PendingIntentFlags.UpdateCurrent);
                    _geofences[location.LocationId] = pendingIntent;
                    _geofenceLocations[location.LocationId] = location;
                    // An expiration of -1 means the alert never expires.
                    LocationService.AddProximityAlert(location.Latitude, location.Longitude, location.Radius, -1, pendingIntent);
                }
            }
        }

        public override void StopGeofences(List<Location> geofenceLocations)
        {
            lock (_geofences)
            {
                // Ids that are not registered are ignored, so stopping the same location twice
                // does nothing the second time.
                foreach (var location in geofenceLocations.Where(l => _geofences.ContainsKey(l.LocationId)))
                {
                    LocationService.RemoveProximityAlert(_geofences[location.LocationId]);
                    _geofences.Remove(location.LocationId);
                    _geofenceLocations.Remove(location.LocationId);
                }
            }
        }

        public override void ResetGeofences(List<Location> geofenceLocations)
        {
            // Monitor locks are re-entrant, so the locks taken again inside StopGeofences and
            // StartGeofences do not deadlock, and other threads see the stop and the start as one
            // step. The stop list is built with ToList before anything is removed, so removing
            // from _geofenceLocations does not disturb the enumeration.
            lock (_geofences)
            {
                // An alert kept as it was does not fire again for a device already inside it.
                StopGeofences(_geofenceLocations.Values.Where(registered => !geofenceLocations.Any(l => l.LocationId == registered.LocationId
                    && l.Latitude == registered.Latitude && l.Longitude == registered.Longitude && l.Radius == registered.Radius)).ToList());
                // Adds new and changed locations, while unchanged ones are still registered and
                // skipped. Example: registered id 5 at radius 100 and new id 5 at radius 150 is
                // stopped above and re-added here at 150. An id missing from the new list is only
                // stopped.
                StartGeofences(geofenceLocations);
            }
        }

        public override void StartBeacons(List<Location> beaconLocations)
        {
            var scanner = BluetoothAdapter.DefaultAdapter?.BluetoothLeScanner;
            // With no adapter, no LE scanner or an empty list, nothing starts and _beacons keeps
            // its previous list.
            if (scanner == null || beaconLocations.Count == 0)
            {
                return;
            }
            _beacons = beaconLocations;
            // One filter per beacon; the mask of 22 0xFF bytes requires all 22 bytes of BeaconData
            // to match.
            var filters = beaconLocations.Select(l => new ScanFilter.Builder()
                .SetManufacturerData(AppleManufacturerId, BeaconData(l), Enumerable.Repeat((byte)0xFF, 22).ToArray())
                .Build()).ToList();
            // Callbacks come when a beacon is first matched and when it is lost, not for every
            // advertisement.
            var settings = new ScanSettings.Builder().SetCallbackType(ScanCallbackType.FirstMatch | ScanCallbackType.MatchLost).Build();
            scanner.StartScan(filters, settings, _scanCallback);
        }

        public override void StopBeacons(List<Location> beaconLocations)
        {
            // Stops the single shared scan whatever list is passed.
            BluetoothAdapter.DefaultAdapter?.BluetoothLeScanner?.StopScan(_scanCallback);
        }

        public override void ResetBeacons(List<Location> beaconLocations)
        {
            // Stops the current scan and starts one for the new list. _beaconsInRange is kept, so
            // a beacon still in range fires no second entry.
            StopBeacons(_beacons);
            StartBeacons(beaconLocations);
        }

        public override double DistanceBetweenCoordinates(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            var results = new float[1];
            Android.Locations.Location.DistanceBetween(latitude1, longitude1, latitude2, longitude2, results);
            // results[0] is the distance in meters.
            return results[0];
        }

        protected override void DelayedActionOnBackgroundThread(int delay, Action action)
        {
            // The delay is in milliseconds, and the action then runs on a thread-pool thread.
            System.Threading.Tasks.Task.Delay(delay).ContinueWith(_ => action());
        }

        /// <summary>iBeacon manufacturer data: type 0x02 0x15, the UUID, major and minor, big-endian.</summary>
        private static byte[] BeaconData(Location location)
        {
            // Gives 2 + 16 + 4 = 22 bytes. Example: major 300 becomes 0x01 0x2C and minor 7
            // becomes 0x00 0x07. ToByteArray(true) writes the UUID in big-endian order instead of
            // Guid's default mixed order, and Guid.Parse throws on a malformed UUID.
            return new byte[] { 0x02, 0x15 }.Concat(Guid.Parse(location.UUID).ToByteArray(true))
                .Concat(new[] { (byte)(location.BeaconMajor >> 8), (byte)location.BeaconMajor, (byte)(location.BeaconMinor >> 8), (byte)location.BeaconMinor })
                .ToArray();
        }

        private class GpsListener : Java.Lang.Object, ILocationListener
        {
            private readonly AndroidLocationManager _manager;

            public GpsListener(AndroidLocationManager manager)
            {
                _manager = manager;
            }

            public void OnLocationChanged(Android.Locations.Location location)
            {
                // Only the coordinates are passed on; accuracy and time are dropped.
                _manager.OnGpsUpdate(location.Latitude, location.Longitude);
            }
        }

        private class BeaconScanCallback : ScanCallback
        {
            private readonly AndroidLocationManager _manager;

            public BeaconScanCallback(AndroidLocationManager manager)
            {
                _manager = manager;
            }

            public override void OnScanResult(ScanCallbackType callbackType, ScanResult result)
            {
                // A frame with no data under that company id gives null and is ignored.
                var data = result.ScanRecord.GetManufacturerSpecificData(AppleManufacturerId);
                // Only the first 22 bytes are compared, the length BeaconData builds, so any
                // trailing bytes in the frame do not affect the match.
                var location = data == null ? null : _manager._beacons.FirstOrDefault(l => BeaconData(l).SequenceEqual(data.Take(22)));
                if (location == null)
                {
                    return;
                }
                // A new scan reports the beacons in range again: only a change of range is a trigger.
                if (callbackType == ScanCallbackType.MatchLost)
                {
                    // Removal only succeeds for a beacon already counted in range, so a loss
                    // without a prior entry is ignored.
                    if (_manager._beaconsInRange.Remove(location.LocationId))
                        _manager.OnLocationExit(location.LocationId);
                }
                else if (_manager._beaconsInRange.Add(location.LocationId))
                {
                    _manager.OnLocationEntered(location.LocationId);
                }
            }
        }

        /// <summary>Receives the proximity alerts of the registered geofences.</summary>
        [BroadcastReceiver(Name = "com.lormenia.panelapp.AndroidLocationManager.GeofenceReceiver")]
        public class GeofenceReceiver : BroadcastReceiver
        {
            public override void OnReceive(Context context, Intent intent)
            {
                // Relies on the registered ILocationManager being this class: the cast throws
                // otherwise, and GetService throws if nothing was provided.
                var manager = (AndroidLocationManager)PanelMobile.Instance.GetService<ILocationManager>();
                // An intent without the extra yields -1.
                var locationId = intent.GetIntExtra(ExtraLocationId, -1);
                // A missing entering flag is treated as an exit.
                if (intent.GetBooleanExtra(LocationManager.KeyProximityEntering, false))
                {
                    manager.OnLocationEntered(locationId);
                }
                else
                {
                    manager.OnLocationExit(locationId);
                }
            }
        }
    }
}
