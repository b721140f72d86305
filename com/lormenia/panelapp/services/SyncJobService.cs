/*
 * Schedules a JobScheduler job that, when run, starts the core sync, scheduled-job and alert-batch
 * services fetched from PanelMobile. PanelMobile must have been initialized first, or GetService
 * throws.
 */
using Android.App;
using Android.App.Job;
using Android.Content;
using CoreLibrary.App;
using CoreLibrary.App.AlertTrack;
using CoreLibrary.Scheduler;
using CoreLibrary.Sychronization;

namespace com.lormenia.panelapp.services
{
    /// <summary>
    /// The background job that starts the core's sync, scheduled-job and alert-batch services.
    /// </summary>
    [Service(Name = "com.lormenia.panelapp.services.SyncJobService", Permission = "android.permission.BIND_JOB_SERVICE")]
    public class SyncJobService : JobService
    {
        public static void ScheduleSyncJobService(Context context)
        {
            var component = new ComponentName(context, Java.Lang.Class.FromType(typeof(SyncJobService)));
            // With a fixed job id, scheduling again replaces a pending job with the same id; no
            // constraints are set.
            var jobInfo = new JobInfo.Builder(JobIntentServiceId.SyncJobServiceId, component).Build();
            ((JobScheduler)context.GetSystemService(Context.JobSchedulerService)).Schedule(jobInfo);
        }

        public override bool OnStartJob(JobParameters @params)
        {
            PanelMobile.Instance.GetService<ISyncTaskService>().Start();
            PanelMobile.Instance.GetService<IScheduledJobService>().Start();
            PanelMobile.Instance.GetService<AlertBatchService>().StartService();
            // false tells the system the job is finished as soon as this returns.
            return false;
        }

        public override bool OnStopJob(JobParameters @params)
        {
            // false asks the system not to reschedule a job stopped early.
            return false;
        }
    }
}
