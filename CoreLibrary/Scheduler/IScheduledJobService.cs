/*
 * Job runner contract: start it, stop it with or without waiting, and add scheduled jobs.
 */
using CoreLibrary.Scheduler.Job;

namespace CoreLibrary.Scheduler
{
    public interface IScheduledJobService
    {
        void Start();
        
        void Stop();

        void StopAndWait();

        void AddScheduledJob(BaseScheduledJob job);
    }
}
