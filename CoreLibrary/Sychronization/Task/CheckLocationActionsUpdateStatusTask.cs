/*
 * Asks the server whether the stored location action for one survey is out of date, and records
 * the answer for the caller. ProcessSync reads the local action's Modified time and sends it with
 * SurveyId. A 302 means an update is needed, a 304 means it is up to date, and any other status is
 * an error. Callers run Sync and then read IsUpdateRequired; this task downloads nothing itself.
 */
using CoreLibrary.Data;
using Lormenia.Panel.Mobile.Common.Payload;
using CoreLibrary.App;
using CoreLibrary.Http;
using Newtonsoft.Json;
using System;
using System.Net;
using CoreLibrary.Utils;
using System.Net.Http;
using CoreLibrary.Data.Model;
using CoreLibrary.App.Logging;

namespace CoreLibrary.Sychronization.Task
{
    public class CheckLocationActionsUpdateStatusTask : BasePanelistSyncTask
    {
        public string SurveyId { get; set; }

        /// <summary>
        /// Stays false until a 302 is seen and is never reset, so a reused instance keeps a true
        /// result.
        /// </summary>
        private bool _updateLocationActionsRequired;

        public CheckLocationActionsUpdateStatusTask()
            : base()
        {
            TaskStarted += OnTaskStarted;
            TaskErrored += OnTaskErrored;
            TaskSkipped += OnTaskSkipped;
            _updateLocationActionsRequired = false;
        }

        private void OnTaskStarted(object sender, SyncTaskEventArgs args)
        {
            // Adds SurveyId to the info dictionary that OnTaskErrored passes to the sync error
            // log.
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
            //LocationAction
            LocationAction locationAction = new LocationActionDataManager().GetLocationAction(SurveyId);
            //Last update datetime
            DateTime lastUpdateDateTimeOnMobile = locationAction == null ? DateTime.Now.AddYears(-5) : locationAction.Modified;

            using (IHttpRequest request = HttpRequestFactory.CheckLocationActionsUpdateStatus(SurveyId, lastUpdateDateTimeOnMobile))
            using (IHttpResponse response = request.GetResponse())
            {
                // A 302 only sets the flag; the response body is not read.
                if (response.StatusCode == HttpStatusCode.Redirect)
                {
                    EventLogger.AppInfo("[LocationActions] sync required");
                    _updateLocationActionsRequired = true;
                }
                else if (response.StatusCode == HttpStatusCode.NotModified)
                {
                    EventLogger.AppInfo("[LocationActions] in sync");
                }
                else
                {
                    throw new PanelMobileSynchronizationException(response.GetErrorMessage("[LocationActionsUpdate] Failed to get location actions update status"), response.StatusCode);
                }
            }

        }

        public bool IsUpdateRequired()
        {
            return _updateLocationActionsRequired;
        }
    }
}
