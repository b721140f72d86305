/*
 * Keeps the records of sync tasks in the device database: it looks them up by id or by status,
 * inserts them, changes their status and removes the ones that have ended. Each method runs its
 * query inside Perform and copies the result out through a captured local.
 */
using System.Collections.Generic;
using System.Linq;
using CoreLibrary.Data.Model;
using SQLite;
using CoreLibrary.App;

namespace CoreLibrary.Data
{
    public class SyncTaskInfoDataManager : DeviceDatabaseManager
    {
        public SyncTaskInfo GetSyncTaskInfo(int id)
        {
            SyncTaskInfo result = null;

            Perform(delegate(SQLiteConnection connection) 
            { 
                var search = connection.Table<SyncTaskInfo>().Where(i => i.Id == id);
                // Returns null when no task has the id.
                if(search.Any())
                    result = search.First();
            });

            return result;
        }

        public IList<SyncTaskInfo> GetSyncTaskInfos()
        {
            var result = new List<SyncTaskInfo>();
            Perform(delegate(SQLiteConnection connection) 
            {
                // Lists are always ordered by Id ascending.
                result = connection.Table<SyncTaskInfo>()
                    .OrderBy(i => i.Id).ToList();
            });

            return result;
        }

        public IList<SyncTaskInfo> GetSyncTaskInfos(SyncTaskStatus status)
        {
            var result = new List<SyncTaskInfo>();
            Perform(delegate (SQLiteConnection connection) 
            {
                result = connection.Table<SyncTaskInfo>()
                    .Where(i => i.Status == status)
                    .OrderBy(i => i.Id)
                    .ToList();                
            });

            return result;
        }

        public bool HasSyncTask(SyncTaskStatus status)
        {
            var result = false;
            Perform(delegate (SQLiteConnection connection) 
            {
                result = connection.Table<SyncTaskInfo>()
                    .Where(i => i.Status == status).Count() > 0;
                    
            });

            return result;
        }

        public void ClearSyncTaskInfo()
        {
            Perform(delegate (SQLiteConnection connection)
            {
                var list = connection.Table<SyncTaskInfo>()
                    .Where(i => i.Status == SyncTaskStatus.Finished || i.Status == SyncTaskStatus.Errored).ToList();

                for(int i = list.Count - 1; i >= 0; i--)
                    connection.Delete<SyncTaskInfo>(list[i].Id);
            });
        }

        public int InsertSyncTaskInfo(SyncTaskInfo info)
        {
            var result = -1;
            Perform(delegate (SQLiteConnection connection)
            {
                connection.Insert(info);
                // Returns whatever Id the insert leaves on the passed object, so the caller's
                // instance and the return value agree.
                result = info.Id;
            });

            return result;
        }

        public void UpdateSyncTaskInfoStatus(int id, SyncTaskStatus status)
        {
           Perform(delegate (SQLiteConnection connection)
            {
                var query = connection.Table<SyncTaskInfo>().Where(i => i.Id == id);
                // First throws when no row has the id, so an unknown id raises an error and no row
                // is created.
                var info = query.First();
                info.Status = status;
                connection.Update(info);
            });
        }
    }
}
