/*
 * Recurring job that deletes location script history older than 30 days, once a day.
 */
using System;
using CoreLibrary.App;

namespace CoreLibrary.Scheduler.Job
{
    public class CleanUpLocationScriptHistoryJob : BaseScheduledJob
    {
        /// <summary>
        /// 60*24 minutes, so one day between successful runs; after a failure the next try comes
        /// after one hour instead.
        /// </summary>
        public const int LastRunFromMinutes = 60*24;
        public const int LastRunFromMinutesOnError = 60;
        const int MaxAgeOfLocationHistoryInDays = 30;

        public CleanUpLocationScriptHistoryJob()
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
        /// NextRunTime moves forward only after the delete returns, so a failing delete falls
        /// through to JobErrored and its one-hour retry.
        /// </summary>
        protected override void ProcessJob()
        {
            new LocationTriggerScriptDataManager().DeleteLocationHistory(MaxAgeOfLocationHistoryInDays);

            NextRunTime = DateTime.Now.AddMinutes(LastRunFromMinutes);
        }
    }
}
