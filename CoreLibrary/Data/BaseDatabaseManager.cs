/*
 * Stores each database in its own SQLite file under the app's database folder and runs every
 * operation under one static lock that all manager instances share. Subclasses supply the file
 * name and the table schema. Callers pass their work to Perform, which opens a fresh connection,
 * runs the delegate and disposes the connection before releasing the lock. Tables exist only after
 * CreateDatabase has run CreateDatabaseTables.
 */
using System;
using System.IO;
using CoreLibrary.Common;
using CoreLibrary.App;
using SQLite;

namespace CoreLibrary.Data
{
    public abstract class BaseDatabaseManager
    {
        /// <summary>
        /// Core lock, this is bad, but we only have one DB manager and we should lock everytime someone is using the DB.
        /// </summary>
        public static readonly object CoreLock = new object();

        protected abstract void CreateDatabaseTables(SQLiteConnection connection);
        protected abstract string GetDatabaseFileName();

        public string GetDatabaseName()
        {
            // For example, a subclass returning "PanelMobileCoreDatabase" resolves to
            // PanelMobileCoreDatabase.db3 inside the provider's Database folder.
            return Path.Combine(PanelMobilePathProvider.Instance.Database, GetDatabaseFileName() + ".db3");
        }

        public void Perform(Action<SQLiteConnection> databaseAction)
        {
            lock (CoreLock)
            {
                using (var connection = SqliteConnectionProvider.Create(GetDatabaseName()))
                {
                    // The delegate runs while CoreLock is held. C# locks are reentrant, so a
                    // nested Perform on the same thread does not deadlock, but it opens a second
                    // connection.
                    databaseAction(connection);
                }
            }
        }

        /// <summary>
        /// Holds the lock without opening a connection, so several calls can run as one serialized
        /// block.
        /// </summary>
        public void Perform(Action databaseAction)
        {
            lock (CoreLock)
            {
                databaseAction();
            }
        }

        public void CreateDatabase()
        {
            lock (CoreLock)
            {
                using (var connection = SqliteConnectionProvider.Create(GetDatabaseName()))
                {
                    CreateDatabaseTables(connection);
                }
            }
        }

        public void DeleteDatabase()
        {
            lock (CoreLock)
            {
                var databaseName = GetDatabaseName();
                if (File.Exists(databaseName))
                {
                    // No connection is open here, because every connection in this class is opened
                    // and disposed under the same lock.
                    File.Delete(databaseName);
                }
            }
        }

        public void DropTable<T>()
        {
            lock (CoreLock)
            {
                using (var connection = SqliteConnectionProvider.Create(GetDatabaseName()))
                {
                    connection.DropTable<T>();
                }
            }
        }
    }
}
