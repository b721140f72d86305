/*
 * Appends event log rows and reads them either in id-ordered batches or all at once, newest first,
 * for display. A caller pages by passing the largest id of the previous batch, then removes
 * handled rows by id.
 */
using System.Collections.Generic;
using System.Linq;
using CoreLibrary.Data.Model;
using SQLite;

namespace CoreLibrary.Data
{
    public class EventLogDataManager : CoreDatabaseManager
    {
        public void InsertEventLog(EventLog log)
        {
            Perform(connection => { connection.Insert(log); });
        }

        public IList<EventLog> GetEventLogs(int lastRetrievedMaxId, int count)
        {
            var logs = new List<EventLog>();
            Perform(connection =>
            {
                // Example: lastRetrievedMaxId 10 and count 5 return ids 11 to 15 in ascending
                // order, or fewer if fewer exist.
                logs =
                    connection.Table<EventLog>()
                        .Where(l => l.Id > lastRetrievedMaxId)
                        .OrderBy(l => l.Id)
                        .Take(count)
                        .ToList();
            });
            return logs;
        }

        public IList<EventLog> GetDisplayableEventLogs()
        {
            var logs = new List<EventLog>();
            Perform(connection => { logs = connection.Table<EventLog>().OrderByDescending(l => l.Created).ToList(); });
            return logs;
        }

        public void DeleteEventLogs(int lastUploadedEventLogId)
        {
            Perform(connection => { DeleteEventLogs(connection, lastUploadedEventLogId); });
        }

        private void DeleteEventLogs(SQLiteConnection connection, int lastEventLogId)
        {
            // Removes every row with an ID at or below the given id, not only the rows in the last
            // batch.
            connection.Execute("DELETE FROM EventLog WHERE ID <= ?", lastEventLogId);
        }
    }
}
