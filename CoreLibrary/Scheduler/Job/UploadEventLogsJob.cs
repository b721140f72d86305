/*
 * Recurring job that queues an upload of event logs every hour, with the same one-hour retry after
 * a failure.
 */
using System;
using CoreLibrary.App;
using CoreLibrary.Sychronization.Task;
using CoreLibrary.Sychronization;

namespace CoreLibrary.Scheduler.Job
{
    public class UploadEventLogsJob : BaseScheduledJob
    {
        public const int LastRunFromMinutes = 60;
        public const int LastRunFromMinutesOnError = 60;

        public UploadEventLogsJob()
        {
            // nothing special to do, property has default constructor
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
        /// NextRunTime is set only after the task is queued; if queuing throws, JobErrored sets it
        /// instead.
        /// </summary>
        protected override void ProcessJob()
        {
            PanelMobile.Instance.GetService<ISyncTaskService>().AddSyncTask(new UploadEventLogsTask());

            NextRunTime = DateTime.Now.AddMinutes(LastRunFromMinutes);
        }
    }
}
