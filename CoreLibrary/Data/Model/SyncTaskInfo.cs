/*
 * Maps a SyncTaskInfo row: an auto-incremented id stored in column _id, a task type, a status and
 * a content string.
 */
using CoreLibrary.App;
using SQLite;

namespace CoreLibrary.Data.Model
{
    [Table("SyncTaskInfo")]
    public class SyncTaskInfo
    {
        [PrimaryKey, AutoIncrement, Column("_id")]
        public int Id { get; set; }

        public SyncTaskType Type { get; set; }

        public SyncTaskStatus Status { get; set; }

        public string Content { get; set; }
    }
}
