/*
 * Runs the full location refresh for a panel by calling other tasks' Sync in a fixed order. It
 * first syncs the survey list. For each stored survey it then checks the location action and
 * downloads it when needed. Next it checks the panel's locations and downloads them when needed.
 * Finally it can ask the portal presenter to check for Bluetooth. The order matters: the survey
 * sync deletes unassigned surveys and may reset the locations sync date before the locations check
 * reads it.
 */
using CoreLibrary.Geofencing;
using CoreLibrary.Data;
using System.Collections.Generic;
using Lormenia.Panel.Mobile.Common.Payload;
using CoreLibrary.App;
using CoreLibrary.Data.Model;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.App.Logging;
using CoreLibrary.App.Presenters;
using CoreLibrary.Http;
using Lormenia.Panel.Mobile.Common.Model;
using Lormenia.Panel.Mobile.Common.Request;

namespace CoreLibrary.Sychronization.Task
{
    public class DownloadLocationsAndActionsTask : BasePanelistSyncTask
    {
        public string PanelId { get; set; }

        /// <summary>
        /// Off by default. When set, a CheckForBluetooth message goes to PanelPortalWebPresenter
        /// after the downloads and is discarded if it can't be delivered.
        /// </summary>
        public bool ShowCheckForBluetooth { get; set; }

        public DownloadLocationsAndActionsTask()
        {
            TaskErrored += OnTaskErrored;
            TaskSkipped += OnTaskSkipped;
            ShowCheckForBluetooth = false;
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
            //Surveys
            DownloadSurveyListTask downloadSurveyListTask = new DownloadSurveyListTask();
            downloadSurveyListTask.PanelId = PanelId;
            downloadSurveyListTask.Sync();
            // Survey IDs are read from local storage after the survey sync, so surveys just
            // deleted as unassigned are not visited.
            List<string> surveyIds = new SurveyDataManager().GetSurveyIds();

            foreach (string surveyId in surveyIds)
            {
                //Location Actions
                CheckLocationActionsUpdateStatusTask checkLocationActionsUpdateStatusTask = new CheckLocationActionsUpdateStatusTask();
                checkLocationActionsUpdateStatusTask.SurveyId = surveyId;
                checkLocationActionsUpdateStatusTask.Sync();
                // IsUpdateRequired is true only after the check got a 302, so a skipped check, or
                // one that received another status, downloads nothing.
                if (checkLocationActionsUpdateStatusTask.IsUpdateRequired())
                {
                    DownloadLocationActionTask downloadLocationActionTask = new DownloadLocationActionTask();
                    downloadLocationActionTask.SurveyId = surveyId;
                    downloadLocationActionTask.Sync();
                }
            }

            //Locations
            CheckLocationsUpdateStatusTask checkLocationsUpdateStatusTask = new CheckLocationsUpdateStatusTask();
            checkLocationsUpdateStatusTask.PanelId = PanelId;
            checkLocationsUpdateStatusTask.Sync();
            // Locations are handled once for the whole panel, after all surveys' actions, using
            // the same PanelId.
            if (checkLocationsUpdateStatusTask.IsUpdateRequired())
            {
                DownloadLocationsTask downloadLocationsTask = new DownloadLocationsTask();
                downloadLocationsTask.PanelId = PanelId;
                downloadLocationsTask.Sync();
            }

            if (ShowCheckForBluetooth)
            {
                MessageHub.Open.SendMessage(MessageFactory.CreateCheckForBluetooth(), MessageDeliverFailAction.Discard, typeof(PanelPortalWebPresenter));
            }
        }
    }
}
