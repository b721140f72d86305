/*
 * Runs stored scheduled jobs on a background service loop. AddScheduledJob turns a job into a
 * ScheduledJobInfo row and wakes the service when the row is new. Each ProcessWork pass loads the
 * due rows, rebuilds each job from its type and JSON, runs it, and then either saves it back with
 * its new NextRunTime or deletes it. The type mapper and the serializer must agree for a row to be
 * rebuilt.
 */
using System;
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using CoreLibrary.Scheduler.Job;
using CoreLibrary.Utils;

namespace CoreLibrary.Scheduler
{
    public class ScheduledJobService : BackgroundService, IScheduledJobService
    {
        private readonly ScheduledJobDataManager _jobDataManager;

        public ScheduledJobService()
        {
            _jobDataManager = new ScheduledJobDataManager();
        }

        protected override void ServiceWorkStarted()
        {
            //nothing service specific implemented
        }

        /// <summary>
        /// One pass over all due jobs; each failure is caught per item, so the rest of the pass
        /// still runs.
        /// </summary>
        protected override void ProcessWork()
        {
            //get all jobs in DB that needs to be run now
            var jobInfos = _jobDataManager.GetJobInfosNeedToProcess();
            //process each job
            foreach (var info in jobInfos)
            {
                try
                {
                    //convert info container to actual job
                    var job = DeserializeJob(info);
                    // Process sends exceptions from the job's own steps to JobErrored, so the
                    // catch below mainly sees failures to rebuild, save or delete the job.
                    job.Process();

                    //if recurring, schedule to run again
                    if (job.IsRecurring)
                    {
                        // The NextRunTime set during ProcessJob or JobErrored becomes the row's
                        // next due time; a recurring job that leaves it unchanged stays due at the
                        // same time.
                        _jobDataManager.UpdateJobInfo(ConvertJobToInfo(job, info));
                    }
                    //else, remove from DB. It has already run once
                    else
                    {
                        _jobDataManager.DeleteJobInfo(job.JobId);
                    }
                }
                catch (Exception e)
                {
                    //a job that cannot run is removed, so it does not fail again every pass
                    EventLogger.AppError("Scheduled job failed", e);
                    // Uses info.JobId because job may not exist when deserializing failed.
                    _jobDataManager.DeleteJobInfo(info.JobId);
                }
            }
        }

        /// <summary>
        /// Always reports that no further work is pending after a pass.
        /// </summary>
        protected override bool HasMoreWork()
        {
            return false;
        }

        public override string ServiceName => "ScheduledJob";

        public override int SleepTime => 1;

        public void Start()
        {
            StartService();
        }

        public void Stop()
        {
            StopService();
        }

        public void StopAndWait()
        {
            StopAndWaitService();
        }

        /// <summary>
        /// Does nothing more when the row was not inserted, so the service is woken only for new
        /// jobs.
        /// </summary>
        public void AddScheduledJob(BaseScheduledJob job)
        {
            var info = ConvertJobToInfo(job);

            //add job to db
            if (_jobDataManager.InsertJobInfoIfNotExist(info))
            {
                //wakeup service
                WakeupService();
            }
        }


        /// <summary>
        /// Builds a new row; Type comes from the mapper, so a class that is not registered is saved
        /// as Unknown.
        /// </summary>
        private ScheduledJobInfo ConvertJobToInfo(BaseScheduledJob job)
        {
            return new ScheduledJobInfo
            {
                JobId = job.JobId,
                Type = ScheduledJobTypeMapper.GetJobType(job.GetType()),
                Content = ScheduledJobSerializer.Serialize(job),
                NextRunTime = job.NextRunTime
            };
        }

        /// <summary>
        /// Overwrites the fields of the existing row object instead of creating a new one, keeping
        /// whatever identifies it for the update.
        /// </summary>
        private ScheduledJobInfo ConvertJobToInfo(BaseScheduledJob job, ScheduledJobInfo info)
        {
            info.JobId = job.JobId;
            info.Type = ScheduledJobTypeMapper.GetJobType(job.GetType());
            info.Content = ScheduledJobSerializer.Serialize(job);
            info.NextRunTime = job.NextRunTime;
            return info;
        }

        /// <summary>
        /// NextRunTime is restored from the row because the JSON does not carry it. A row of type
        /// Unknown gets a null class type from the mapper.
        /// </summary>
        private BaseScheduledJob DeserializeJob(ScheduledJobInfo info)
        {
            var job = (BaseScheduledJob) ScheduledJobSerializer.Deserialize(info.Content, ScheduledJobTypeMapper.GetClassType(info.Type));
            job.NextRunTime = info.NextRunTime;
            return job;
        }
    }
}
