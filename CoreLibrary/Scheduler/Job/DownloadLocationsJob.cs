/*
 * Recurring job that queues a download of locations and actions for the current panel every hour.
 */
using System;
using CoreLibrary.App;
using CoreLibrary.Sychronization;
using CoreLibrary.Sychronization.Task;

namespace CoreLibrary.Scheduler.Job
{
    public class DownloadLocationsJob : BaseScheduledJob
    {
        public const int LastRunFromMinutes = 60;
        public const int LastRunFromMinutesOnError = 60;

        public DownloadLocationsJob()
        {
            //nothing special to do, property has default constructor
        }

        public override bool IsRecurring => true;

        protected override bool CheckProcess()
        {
            return true;
        }

        protected override void JobStarted()
        {
        }

        protected override void JobEnded()
        {
        }

        protected override void JobErrored(Exception failedException)
        {
            NextRunTime = DateTime.Now.AddMinutes(LastRunFromMinutesOnError);
        }

        /// <summary>
        /// Queues a sync task tagged with the panel id, then sets the next run one hour ahead; if
        /// queuing throws, JobErrored sets the time instead, also one hour ahead.
        /// </summary>
        protected override void ProcessJob()
        {
            PanelMobile.Instance.GetService<ISyncTaskService>().AddSyncTask(new DownloadLocationsAndActionsTask
            {
                PanelId = PanelMobile.Instance.GetService<PanelServerManager>().GetPanelId()
            });

            NextRunTime = DateTime.Now.AddMinutes(LastRunFromMinutes);
        }
    }
}
