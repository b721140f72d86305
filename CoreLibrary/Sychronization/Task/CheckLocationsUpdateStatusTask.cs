/*
 * Asks the server whether the panel's location list has changed since the last recorded sync date,
 * and records the answer. The date is kept in the preference appprefkeys_lastlocationssyncdate. On
 * 302 the server's last-update time is read from the JSON body and written back to that preference
 * before the flag is set. On 304 nothing changes, and any other status throws. Callers read
 * IsUpdateRequired after Sync to decide whether to download.
 */
using Lormenia.Panel.Mobile.Common.Payload;
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.Data;
using CoreLibrary.Geofencing;
using CoreLibrary.Http;
using CoreLibrary.Utils;
using System;
using System.Globalization;
using System.Net;

namespace CoreLibrary.Sychronization.Task
{
    public class CheckLocationsUpdateStatusTask : BasePanelistSyncTask
    {
        public string PanelId { get; set; }

        /// <summary>
        /// Set to true only on a 302 response and never reset.
        /// </summary>
        private bool _updateLocationsRequired;

        public CheckLocationsUpdateStatusTask()
            : base()
        {
            TaskErrored += OnTaskErrored;
            TaskSkipped += OnTaskSkipped;
            _updateLocationsRequired = false;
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

        protected override void ProcessSync()
        {
            AppPrefDataManager apm = new AppPrefDataManager();
            // When the preference is unset, the default is five years before now, formatted with
            // the invariant culture. DownloadSurveyListTask can also reset this preference to ten
            // years before now.
            string lastUpdateDateTimeOnMobile = apm.GetPref("appprefkeys_lastlocationssyncdate", Convert.ToString(DateTime.Now.AddYears(-5), CultureInfo.InvariantCulture)).Value;

            using (IHttpRequest request = HttpRequestFactory.CheckLocationsUpdateStatus(PanelId, lastUpdateDateTimeOnMobile))
            using (IHttpResponse response = request.GetResponse())
            {
                if (response.StatusCode == HttpStatusCode.Redirect)
                {
                    EventLogger.AppInfo("[Locations] sync required");
                    StatusPayload statusPayload = response.ReadAsJson<StatusPayload>();
                    // The stored date moves forward on the check itself, before any download
                    // happens. It is stored as a UTC string through MobileUtils.
                    apm.SetPref("appprefkeys_lastlocationssyncdate", MobileUtils.DateTimeToUtcString(statusPayload.LastUpdateDateTimeOnServer));
                    _updateLocationsRequired = true;
                }
                else if (response.StatusCode == HttpStatusCode.NotModified)
                {
                    EventLogger.AppInfo("[Locations] in sync");
                }
                else
                {
                    throw new PanelMobileSynchronizationException(response.GetErrorMessage("[LocationsUpdate] Failed to get locations update status"), response.StatusCode);
                }
            }

        }

        public bool IsUpdateRequired()
        {
            return _updateLocationsRequired;
        }
    }
}
