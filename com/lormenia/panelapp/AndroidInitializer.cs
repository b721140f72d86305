/*
 * Wires Android implementations of the platform services into the PanelMobile service container
 * and schedules the system background jobs. InitializeServices has to run before
 * RegisterSystemScheduledJobs, because the latter fetches the scheduled job service that the
 * former provides.
 */
using CoreLibrary;
using CoreLibrary.App;
using CoreLibrary.App.AlertTrack;
using CoreLibrary.Geofencing;
using CoreLibrary.Scheduler;
using CoreLibrary.Sychronization;

namespace com.lormenia.panelapp
{
    public class AndroidInitializer : IPlatformInitializer
    {
        /// <summary>
        /// Root path given by the caller, returned unchanged by GetRoot.
        /// </summary>
        private readonly string _rootPath;

        public AndroidInitializer(string root)
        {
            _rootPath = root;
        }

        public string GetRoot()
        {
            return _rootPath;
        }

        public void InitializeServices()
        {
            // Each Provide call hands one new instance to the container. The calls with an
            // interface type argument register under that interface; the rest pass no explicit
            // type argument.
            PanelMobile.Instance.Provide<IMobileLogger>(new AndroidLogger());
            PanelMobile.Instance.Provide<IHttpRequestProvider>(new DefaultHttpRequestProvider());
            PanelMobile.Instance.Provide<ISyncTaskService>(new SyncTaskService());
            PanelMobile.Instance.Provide<IDeviceManager>(new AndroidDeviceManager());
            PanelMobile.Instance.Provide(new PanelServerManager());
            PanelMobile.Instance.Provide<IScheduledJobService>(new ScheduledJobService());
            PanelMobile.Instance.Provide<INotificationManager>(new AndroidNotificationManager());
            PanelMobile.Instance.Provide(new PanelistManager());
            PanelMobile.Instance.Provide(new AlertBatchService());
            PanelMobile.Instance.Provide<IFileManager>(new AndroidFileManager());
            PanelMobile.Instance.Provide<IScreenManager>(new AndroidScreenManager());
            PanelMobile.Instance.Provide<IHttpClientProvider>(new DefaultHttpClientProvider());
            PanelMobile.Instance.Provide<ILocationManager>(new AndroidLocationManager());
            PanelMobile.Instance.Provide<ILocationScriptManager>(new LocationScriptManager());
        }

        public void RegisterSystemScheduledJobs()
        {
            // Adds jobs for uploading event logs, downloading location data and cleaning up
            // location script history.
            PanelMobile.Instance.GetService<IScheduledJobService>().AddScheduledJob(
                ScheduledJobInfoFactory.CreateUploadEventLogsJob());
            PanelMobile.Instance.GetService<IScheduledJobService>().AddScheduledJob(
                ScheduledJobInfoFactory.CreateDownloadLocation());
            PanelMobile.Instance.GetService<IScheduledJobService>().AddScheduledJob(
                ScheduledJobInfoFactory.CreateCleanUpLocationScriptHistoryJob());
        }

        /// <summary>
        ///     SOUND asset can't be redirect for android
        /// </summary>
        public void CopyAssetToPath(string assetName, string destinationFolder, string newFilename = null)
        {
        }
    }
}
