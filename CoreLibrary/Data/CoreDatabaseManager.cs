/*
 * Names the core database file and creates the tables for app prefs, locations and their actions
 * and trigger history, surveys, launch items, event logs, script history and script prefs. Data
 * managers that derive from this class all share that file.
 */
using CoreLibrary.Common;
using CoreLibrary.Data.Model;
using SQLite;
using CoreLibrary.App;

namespace CoreLibrary.Data
{
    public class CoreDatabaseManager : BaseDatabaseManager
    {
        public const string Name = "PanelMobileCoreDatabase";

        protected override string GetDatabaseFileName()
        {
          return Name;
        }

        protected override void CreateDatabaseTables(SQLiteConnection connection)
        {
            // CreateTable is called once for each model type, so adding a model to this database
            // means adding a line here.
            connection.CreateTable<AppPref>();
            connection.CreateTable<Location>();
            connection.CreateTable<LocationAction>();
            connection.CreateTable<LocationTriggerHistory>();
            connection.CreateTable<Survey>();
            connection.CreateTable<SurveyLaunchItem>();
            connection.CreateTable<EventLog>();
            connection.CreateTable<LocationTriggerScriptHistory>();
            connection.CreateTable<ScriptPref>();
        }
    }
}
