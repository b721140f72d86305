/*
 * Base for jobs that the scheduler service stores and runs.
 */
using System;
using Newtonsoft.Json;

namespace CoreLibrary.Scheduler.Job
{
    public abstract class BaseScheduledJob
    {
        public string JobId { get; set; }

        /// <summary>
        /// Left out of the JSON content, so the scheduler stores and restores it separately.
        /// </summary>
        [JsonIgnore]
        public DateTime NextRunTime { get; set; }

        /// <summary>
        /// Fixed run order: JobStarted, then ProcessJob only when CheckProcess is true, then
        /// JobEnded. An exception from any of these skips the remaining steps and goes to
        /// JobErrored instead of propagating.
        /// </summary>
        public void Process()
        {
            try
            {
                JobStarted();

                if (CheckProcess())
                {
                    ProcessJob();
                }

                JobEnded();
            }
            catch (Exception e)
            {
                JobErrored(e);
            }
        }

        public abstract bool IsRecurring { get; }

        protected abstract void JobStarted();

        protected abstract void JobEnded();

        protected abstract void JobErrored(Exception failedException);

        protected abstract bool CheckProcess();

        protected abstract void ProcessJob();

    }
}
