/*
 * SQLite row for a scheduled job, keyed by its string id, with a type, next run time and free-form
 * content.
 */
using System;
using CoreLibrary.App;
using SQLite;

namespace CoreLibrary.Data.Model
{
    [Table("ScheduledJobInfo")]
    public class ScheduledJobInfo
    {
        [PrimaryKey]
        public string JobId { get; set; }
        public ScheduledJobType Type { get; set; }
        public DateTime NextRunTime { get; set; }
        public String Content { get; set; }
    }
}
