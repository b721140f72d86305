/*
 * Fetches the location action for one survey and stores it locally. ProcessSync requests it by
 * SurveyId and throws on any status other than 200. It then reads the JSON payload, converts its
 * MobileLocationAction to the local LocationAction model and saves it through
 * LocationActionDataManager. The saved Modified time is what CheckLocationActionsUpdateStatusTask
 * sends on its next check.
 */
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using Lormenia.Panel.Mobile.Common.Payload;
using CoreLibrary.App;
using CoreLibrary.Http;
using System.Net;
using Lormenia.Panel.Mobile.Common.Model;
using CoreLibrary.App.Logging;

namespace CoreLibrary.Sychronization.Task
{
    public class DownloadLocationActionTask : BasePanelistSyncTask
    {
        public string SurveyId { get; set; }

        public DownloadLocationActionTask()
            : base()
        {
            TaskStarted += OnTaskStarted;
            TaskErrored += OnTaskErrored;
            TaskSkipped += OnTaskSkipped;
        }

        private void OnTaskStarted(object sender, SyncTaskEventArgs args)
        {
            // Adds SurveyId to the info dictionary that is logged on error.
            AddInfo("SurveyId", SurveyId);
        }

        private void OnTaskErrored(object sender, SyncTaskEventArgs args)
        {
            EventLogger.SyncError(sender.ToString(), GetInfoDictionary(), args);
        }

        private void OnTaskSkipped(object sender, SyncTaskEventArgs args)
        {
            var skipReason = args.SkipReason;
        }

        protected override void ProcessSync()
        {
            using (IHttpRequest request = HttpRequestFactory.GetLocationAction(SurveyId))
            using (IHttpResponse response = request.GetResponse())
            {
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    throw new PanelMobileSynchronizationException(response.GetErrorMessage("Failed to get location actions"), response.StatusCode);
                }

                //Download Response
                var locationActionsSearchPayload = response.ReadAsJson<LocationActionsSearchPayload>();

                // The record is saved only after a 200 response has been parsed, so a failed
                // request leaves the stored action unchanged.
                LocationActionDataManager locationActionDataManager = new LocationActionDataManager();

                //Insert a new data
                locationActionDataManager.SetLocationAction(ConvertToLocationAction(locationActionsSearchPayload.MobileLocationAction));
                EventLogger.AppInfo("[LocationActions] synced");
            }

        }

        /// <summary>
        /// Maps the fields one to one: the enter and exit scripts become OnEnterScript and
        /// OnExitScript. Modified is copied so that later update checks compare against the
        /// server's time.
        /// </summary>
        private LocationAction ConvertToLocationAction(MobileLocationAction mobileLocationAction)
        {
            return new LocationAction()
            {
                SurveyId = mobileLocationAction.SurveyId,
                OnEnterScript = mobileLocationAction.OnLocationEnter,
                OnExitScript = mobileLocationAction.OnLocationExit,
                Modified = mobileLocationAction.Modified
            };
        }
    }
}
