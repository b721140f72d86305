/*
 * Uploads the device's advertising ID for a panel. CheckProcess runs the task only when the brand
 * config allows advertising IDs and the device allows ad tracking, then applies the panelist check
 * of BasePanelistSyncTask. Each refusal logs its own reason. ProcessSync takes the ID from
 * SaveAdvertisingId, sends it in a PanelistInfoRequest and throws on any status other than 200.
 */
using Lormenia.Panel.Mobile.Common.Request;
using CoreLibrary.App;
using CoreLibrary.App.Configs;
using CoreLibrary.App.Logging;
using CoreLibrary.Http;

namespace CoreLibrary.Sychronization.Task
{
    public class UploadPanelistInfoTask : BasePanelistSyncTask
    {
        public string PanelId
        {
            get;
            set;
        }

        public UploadPanelistInfoTask()
            : base()
        {
            TaskErrored += OnTaskErrored;
            TaskSkipped += OnTaskSkipped;

        }

        private void OnTaskStarted(object sender, SyncTaskEventArgs args)
        {

        }

        private void OnTaskErrored(object sender, SyncTaskEventArgs args)
        {
            EventLogger.SyncError(sender.ToString(), GetInfoDictionary(), args);
        }

        private void OnTaskSkipped(object sender, SyncTaskEventArgs args)
        {
            var skipReason = args.SkipReason;
        }

        protected override bool CheckProcess()
        {
            // The checks run in the order brand, then tracking permission, then panelist
            // availability; the first one that fails decides the logged reason.
            if (!ConfigService.Brand.AllowAdvertisingId)
            {
                ConsoleLogger.Info("Skipped " + GetType().Name + ". Because advertisting id branding is false");
                return false;
            }
            else if (!PanelMobile.Instance.GetService<IDeviceManager>().IsAdTrackingAllowed)
            {
                ConsoleLogger.Info("Skipped " + GetType().Name + ". Because ad tracking is not authorized");
                return false;
            }
            else
            {
                return base.CheckProcess();
            }
        }


        protected override void ProcessSync()
        {
            // SaveAdvertisingId is called before the request, so whatever it does still happens if
            // the upload then fails.
            string adId = PanelMobile.Instance.GetService<IDeviceManager>().SaveAdvertisingId();

            string panelId = PanelId;
            PanelistInfoRequest panelistInfoRequest = new PanelistInfoRequest();
            panelistInfoRequest.AdId = adId;

            using (IHttpRequest request = HttpRequestFactory.PanelistInfo(panelId, panelistInfoRequest))
            using (IHttpResponse response = request.GetResponse())
            {
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    throw new PanelMobileSynchronizationException(response.GetErrorMessage("Failed to login"), response.StatusCode);
                }
                // On success the advertising ID itself is written to the event log.
                EventLogger.AppInfo("[PanelistInfo] Panelist Info uploaded, AdvertisingId: " + adId);
            }
        }
    }
}
