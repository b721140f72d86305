/*
 * Stores scheduled job records in the device database, looked up by JobId. InsertJobInfoIfNotExist
 * adds a job only once. GetJobInfosNeedToProcess selects jobs whose NextRunTime has passed.
 * UpdateJobInfoNextRunTime moves a job's next run, and DeleteJobInfo removes it by JobId. Each
 * public method wraps its work in a single Perform call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLibrary.Data.Model;
using SQLite;

namespace CoreLibrary.Data
{
    public class ScheduledJobDataManager : DeviceDatabaseManager
    {
        public ScheduledJobInfo GetJobInfo(string jobId)
        {
            ScheduledJobInfo info = null;
            Perform(connection =>
            {
                var query = connection.Table<ScheduledJobInfo>().Where(i => i.JobId.Equals(jobId));
                if (query.Any())
                {
                    info = query.First();
                }
            });
            return info;
        }

        public IList<ScheduledJobInfo> GetJobInfosNeedToProcess()
        {
            var result = new List<ScheduledJobInfo>();
            Perform(connection =>
            {
                // Due means NextRunTime at or before the current local time, read once per call.
                var now = DateTime.Now;
                result =
                    connection.Table<ScheduledJobInfo>().Where(i => i.NextRunTime <= now).ToList();
            });
            return result;
        }

        public IList<ScheduledJobInfo> GetJobInfos()
        {
            var result = new List<ScheduledJobInfo>();
            Perform(connection => { result = connection.Table<ScheduledJobInfo>().ToList(); });
            return result;
        }

        /// <summary>
        /// Returns true only when a row was inserted. An existing JobId leaves the stored record
        /// untouched and returns false.
        /// </summary>
        public bool InsertJobInfoIfNotExist(ScheduledJobInfo info)
        {
            var result = false;
            Perform(connection =>
            {
                var query = connection.Table<ScheduledJobInfo>().Where(i => i.JobId.Equals(info.JobId));
                if (!query.Any())
                {
                    connection.Insert(info);
                    result = true;
                }
            });
            return result;
        }

        public void UpdateJobInfo(ScheduledJobInfo info)
        {
            Perform(connection =>
            {
                var query = connection.Table<ScheduledJobInfo>().Where(i => i.JobId.Equals(info.JobId));
                // An unknown JobId is skipped silently; nothing is inserted.
                if (query.Any())
                {
                    connection.Update(info);
                }
            });
        }

        public void UpdateJobInfoNextRunTime(string jobId, DateTime nextRunTime)
        {
            Perform(connection =>
            {
                // Unlike UpdateJobInfo, an unknown jobId makes First throw
                // InvalidOperationException.
                var existingInfo = connection.Table<ScheduledJobInfo>().First(i => i.JobId.Equals(jobId));
                existingInfo.NextRunTime = nextRunTime;
                connection.Update(existingInfo);
            });
        }

        public void DeleteJobInfo(string jobInfoId)
        {
            // Raw SQL by JobId; an unknown id deletes nothing.
            Perform(connection => connection.Execute("DELETE FROM ScheduledJobInfo WHERE JobId = ?", jobInfoId));
        }
    }
}
