/*
 * Opens SQLite connections for a database file path through four static Create overloads. The
 * path-only overload uses sqlite-net's default open flags. The TableMapping-only one opens
 * read-write and creates the file if it is absent. Both store DateTime values as ticks, while the
 * other two pass the caller's flags and tick setting through.
 */
using System;

using System.IO;
using CoreLibrary.Data;

namespace CoreLibrary.App
{
	public class SqliteConnectionProvider
	{
		public static void Initiailize()
		{
		}

		public static SQLite.SQLiteConnection Create(String databasePath)
		{
			return new SQLite.SQLiteConnection(databasePath, storeDateTimeAsTicks : true);
		}

        public static SQLite.SQLiteConnection Create(String databasePath, SQLite.SQLiteOpenFlags flags, bool storeDateTimeAsTick)
        {
            return new SQLite.SQLiteConnection(databasePath, flags, storeDateTimeAsTick);
        }

        public static SQLite.SQLiteConnection Create(String databasePath, SQLite.TableMapping tableMappings){

          return new SQLite.SQLiteConnection(databasePath, SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create, true);
        }

        public static SQLite.SQLiteConnection Create(String databasePath, SQLite.SQLiteOpenFlags flags, SQLite.TableMapping tableMapping, bool storeDateTimeAsTick)
        {
            return new SQLite.SQLiteConnection(databasePath, flags, storeDateTimeAsTick);
        }
	}
}
