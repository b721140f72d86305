/*
 * Names the device database file and creates its tables for sync task info, device prefs and
 * scheduled job info. Device-level data managers derive from it.
 */
using CoreLibrary.Data.Model;
using SQLite;
using CoreLibrary.App;

namespace CoreLibrary.Data
{
    public class DeviceDatabaseManager : BaseDatabaseManager
    {
        public const string Name = "PanelMobileDeviceDatabase";

        protected override string GetDatabaseFileName()
        {
            return Name;
        }

        protected override void CreateDatabaseTables(SQLiteConnection connection)
        {
            connection.CreateTable<SyncTaskInfo>();
            connection.CreateTable<DevicePref>();
            connection.CreateTable<ScheduledJobInfo>();
        }
    }
}
