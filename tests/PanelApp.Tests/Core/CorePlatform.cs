// Test fixture: the platform side that the app provides for real (initializer, device, files, location manager).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CoreLibrary;
using CoreLibrary.App;
using CoreLibrary.App.AlertTrack;
using CoreLibrary.App.Logging;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.Data.Model;
using CoreLibrary.Geofencing;
using CoreLibrary.Scheduler;
using CoreLibrary.Sychronization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PanelApp.Tests.Core
{
    /// <summary>
    /// Serves as platform initializer, file manager, notification manager and log checker for the
    /// core, with everything kept under a fresh temporary root.
    /// </summary>
    public class CorePlatform : IPlatformInitializer, IFileManager, INotificationManager, ILogChecker
    {
        /// <summary>
        /// Each instance gets its own folder, so databases from earlier starts are never reused.
        /// </summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "panelapp-tests", Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Returned for brand.json; tests may change it in the configure callback before the core
        /// reads it.
        /// </summary>
        public string Brand = "{\"visibilityServerInit\":true,\"visibilityNavBar\":true,\"allowAdvertisingId\":true}";
        /// <summary>
        /// Registered in InitializeServices, so a replacement has to be set in configure to take
        /// effect.
        /// </summary>
        public IHttpClientProvider HttpClientProvider = new DefaultHttpClientProvider();
        public readonly TestDevice Device = new TestDevice();
        public readonly TestLocationManager LocationManager = new TestLocationManager();
        public readonly List<string> Notifications = new List<string>();

        /// <summary>Stops the services of the last start and initializes the core on a fresh root.</summary>
        public static CorePlatform Start(Action<CorePlatform> configure = null)
        {
            // Earlier background services must stop before a new root is used, or their work would
            // land in the new databases.
            Stop();
            // Subscribers left from earlier tests would otherwise also receive this run's
            // messages.
            MessageHub.Open.ClearAll();
            var platform = new CorePlatform();
            // Runs before initialization so changed fields are in place when the core reads them.
            configure?.Invoke(platform);
            EventLogger.Initialize(platform);
            PanelMobile.Instance.Initialize(platform);
            return platform;
        }

        /// <summary>Stops the background services of the core's last start (the app's, or a core test's).</summary>
        public static void Stop()
        {
            // Before the core has ever been initialized the first lookup throws the
            // missing-service exception, which is swallowed so Stop also works on a first run.
            try
            {
                PanelMobile.Instance.GetService<ISyncTaskService>().Stop();
                PanelMobile.Instance.GetService<IScheduledJobService>().Stop();
                PanelMobile.Instance.GetService<AlertBatchService>().StopService();
            }
            catch (PanelMobileMissingServiceException)
            {
            }
        }

        public string GetRoot() => Root;

        /// <summary>
        /// This instance is registered as file and notification manager, but not as ILogChecker,
        /// which MissingServiceThrows relies on.
        /// </summary>
        public void InitializeServices()
        {
            PanelMobile.Instance.Provide<IHttpRequestProvider>(new DefaultHttpRequestProvider());
            PanelMobile.Instance.Provide<ISyncTaskService>(new SyncTaskService());
            PanelMobile.Instance.Provide<IDeviceManager>(Device);
            PanelMobile.Instance.Provide(new PanelServerManager());
            PanelMobile.Instance.Provide<IScheduledJobService>(new ScheduledJobService());
            PanelMobile.Instance.Provide<INotificationManager>(this);
            PanelMobile.Instance.Provide(new PanelistManager());
            PanelMobile.Instance.Provide(new AlertBatchService());
            PanelMobile.Instance.Provide<IFileManager>(this);
            PanelMobile.Instance.Provide(HttpClientProvider);
            PanelMobile.Instance.Provide<ILocationManager>(LocationManager);
            PanelMobile.Instance.Provide<ILocationScriptManager>(new LocationScriptManager());
        }

        public void RegisterSystemScheduledJobs()
        {
            // CoreStartTests checks that this job is stored after start.
            PanelMobile.Instance.GetService<IScheduledJobService>().AddScheduledJob(ScheduledJobInfoFactory.CreateUploadEventLogsJob());
        }

        public void CopyAssetToPath(string assetName, string destinationFolder, string newFilename = null)
        {
        }

        /// <summary>
        /// Any other asset name gets the fixed app configuration.
        /// </summary>
        public string ReadAssetFile(string filename) =>
            filename == "brand.json" ? Brand : "{\"id\":\"Lormenia\",\"android\":{\"appName\":\"Panel\"}}";

        /// <summary>
        /// Any call fails at once, so a test that reaches zipping shows up.
        /// </summary>
        public byte[] ZipString(string input, Action<string> fileSavedAction = null) => throw new NotSupportedException();

        public string Unzip(byte[] bytes) => throw new NotSupportedException();

        public void DisplayNotification(string message)
        {
            // Locked because delayed location actions can post notifications from background
            // threads while a test reads the list.
            lock (Notifications) Notifications.Add(message);
        }

        /// <summary>
        /// Only HTTP request failures count as offline; any other exception is treated as a real
        /// error.
        /// </summary>
        public bool IsOfflineException(Exception ex) => ex is System.Net.Http.HttpRequestException;

        /// <summary>
        /// Starts background services outside xunit's synchronization context, which would otherwise wait for
        /// their never-ending BackgroundWorker operations at the end of each test.
        /// </summary>
        public static void OutsideTestContext(Action start)
        {
            var context = SynchronizationContext.Current;
            // With no context, BackgroundWorker callbacks go to the thread pool; the old context
            // is restored in finally even if start throws.
            SynchronizationContext.SetSynchronizationContext(null);
            try { start(); }
            finally { SynchronizationContext.SetSynchronizationContext(context); }
        }

        /// <summary>Polls until the condition holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            // Checks every 50 ms, then once more after the deadline, so a condition that comes
            // true at the last moment still passes.
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                if (condition()) return true;
                Thread.Sleep(50);
            }
            return condition();
        }
    }

    public class TestDevice : IDeviceManager
    {
        public string DeviceId => "device-1";
        public string OS => "14";
        public string Model => "Test";
        public Lormenia.Panel.Mobile.Common.CommonConstants.PlatformType PlatformType => Lormenia.Panel.Mobile.Common.CommonConstants.PlatformType.Android;
        public string AppVersion => "1.2.3";
        /// <summary>
        /// Settable so tests can switch the device offline or change the connection type.
        /// </summary>
        public ConnectionInfo ConnectionStatus { get; set; } = new ConnectionInfo { IsOnline = true, ConnectionType = ConnectionType.Wifi };
        public string PushRegistrationId => "";
        /// <summary>
        /// Tests set this to make location messages become notifications instead of modals.
        /// </summary>
        public bool IsAppInBackground { get; set; }
        public bool IsGpsEnabled => true;
        public bool IsBluetoothSupported => true;
        public bool IsBluetoothEnabled { get; set; } = true;
        public string LanguageCode => "en";
        public string AdvertisingId { get; set; }
        public void RequestAndSaveAdTrackingPermission(string panelId) { }
        public bool IsAdTrackingAllowed { get; set; } = true;
        public string SaveAdvertisingId() => AdvertisingId;
        public string AppBrandId => "Lormenia";
        public string AppName => "Panel";
    }

    public class TestLocationManager : BaseLocationManager
    {
        /// <summary>
        /// Caps how many nearest locations get registered;
        /// NearestLocationsAreTheClosestAndRegistered lowers it to 2.
        /// </summary>
        public int Desired = 100;
        /// <summary>
        /// Scales the core's action delays; at 0.01 a 10000 ms geofence delay takes 100 ms.
        /// </summary>
        public double DelayScale = 0.01;
        public List<Location> Beacons = new List<Location>();
        public List<Location> Geofences = new List<Location>();

        public override int DesiredNumberOfLocations => Desired;
        public override void StartBeacons(List<Location> beaconLocations) { }
        /// <summary>
        /// Start and stop do nothing; only the reset lists are kept so tests can see what got
        /// registered.
        /// </summary>
        public override void ResetBeacons(List<Location> beaconLocations) => Beacons = beaconLocations;
        public override void StopBeacons(List<Location> beaconLocations) { }
        public override void StartGeofences(List<Location> geofenceLocations) { }
        public override void ResetGeofences(List<Location> geofenceLocations) => Geofences = geofenceLocations;
        public override void StopGeofences(List<Location> geofenceLocations) { }
        public override void StartGpsUpdates() { }
        public override void StopGpsUpdates() { }

        public override double DistanceBetweenCoordinates(double latitude1, double longitude1, double latitude2, double longitude2) =>
            PanelServerStandIn.StandInServer.GreatCircleDistance(latitude1, longitude1, latitude2, longitude2);

        protected override void DelayedActionOnBackgroundThread(int delay, Action action) =>
            System.Threading.Tasks.Task.Delay((int)(delay * DelayScale)).ContinueWith(_ => action());

        /// <summary>
        /// These expose the base class's protected event handlers so tests can fire enters, exits
        /// and GPS fixes.
        /// </summary>
        public void Enter(int locationId) => OnLocationEntered(locationId);
        public void Exit(int locationId) => OnLocationExit(locationId);
        public void Gps(double latitude, double longitude) => OnGpsUpdate(latitude, longitude);
    }
}
