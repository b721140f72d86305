/*
 * Stores string key/value preferences in the SQLite table chosen by PrefType, through a database
 * manager built from DatabaseType. Methods without a connection parameter pass a delegate to
 * _dataManager.Perform, and most of them forward the SQLiteConnection they receive to the
 * overloads that take one, so lookup and insert-or-update logic lives in one place. Reading with a
 * default writes that default into the table when the key is missing, so later reads return the
 * stored row. Doubles are written and parsed as invariant-culture strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CoreLibrary.Data.Model;
using SQLite;

namespace CoreLibrary.Data
{
    public abstract class BasePrefDataManager<DatabaseType, PrefType>
        where DatabaseType : BaseDatabaseManager
        where PrefType : class, IPref, new()
    {
        BaseDatabaseManager _dataManager;

        public BasePrefDataManager()
        {
            // Activator.CreateInstance needs DatabaseType to have a public parameterless
            // constructor. The generic constraint does not require new(), so a missing constructor
            // fails here at run time.
            _dataManager = (BaseDatabaseManager)Activator.CreateInstance(typeof(DatabaseType));
        }

        public PrefType GetPref(string key)
        {
            PrefType prefs = default(PrefType);
            _dataManager.Perform(delegate(SQLiteConnection connection)
            {
                // A missing key leaves prefs as null and writes nothing, unlike the overloads that
                // take a default value.
                if (connection.Table<PrefType>().Any(p => p.Key.Equals(key)))
                {
                    prefs = connection.Table<PrefType>().First(p => p.Key.Equals(key));
                }
            });
            return prefs;
        }

        public PrefType GetPref(string key, string defaultValue)
        {
            PrefType pref = default(PrefType);
            _dataManager.Perform(delegate(SQLiteConnection connection)
            {
                pref = GetPref(connection, key, defaultValue);
            });
            return pref;
        }

        public double GetPrefDouble(string key, double defaultValue)
        {
            double value = defaultValue;
            _dataManager.Perform(delegate(SQLiteConnection connection)
            {
                value = GetPrefDouble(connection, key, defaultValue);
            });
            return value;
        }

        /// <summary>
        /// Returns the stored row when the key exists, and the default is then ignored. Otherwise
        /// it inserts a new row with the default and returns that row.
        /// </summary>
        public PrefType GetPref(SQLiteConnection connection, string key, string defaultValue)
        {
            PrefType pref = default(PrefType);
            if (connection.Table<PrefType>().Any(p => p.Key.Equals(key)))
            {
                pref = connection.Table<PrefType>().First(p => p.Key.Equals(key));
            }
            else
            {
                var p = new PrefType
                {
                    Key = key,
                    Value = defaultValue
                };
                connection.Insert(p);
                pref = p;
            }
            return pref;
        }

        public double GetPrefDouble(SQLiteConnection connection, string key, double defaultValue)
        {
            // For example, a default of 1.5 is stored as "1.5" and parsed back as 1.5 in any
            // culture. A stored value that is not numeric makes double.Parse throw
            // FormatException.
            return double.Parse(GetPref(connection, key, defaultValue.ToString(CultureInfo.InvariantCulture)).Value,
                NumberStyles.Any, CultureInfo.InvariantCulture);
        }

        public PrefType GetPref(string key, int defaultValue)
        {
            // Uses the current culture's ToString, unlike the double path, which uses the
            // invariant culture.
            return GetPref(key, defaultValue.ToString());
        }

        public PrefType GetPref(string key, bool defaultValue)
        {
            // bool.ToString stores "True" or "False".
            return GetPref(key, defaultValue.ToString());
        }

        public void SetPref(IList<PrefType> appPrefs)
        {
            _dataManager.Perform(delegate(SQLiteConnection connection)
            {
                foreach (PrefType pref in appPrefs)
                {
                    InsertOrUpdatePref(connection, pref);
                }
            });
        }

        public void SetPref(string key, string value)
        {
            _dataManager.Perform(delegate(SQLiteConnection connection)
            {
                InsertOrUpdatePref(connection, new PrefType
                {
                    Key = key,
                    Value = value
                });
            });
        }

        public void SetPref(PrefType appPref)
        {
            _dataManager.Perform(connection => { InsertOrUpdatePref(connection, appPref); });
        }

        public void SetPref(string key, double value)
        {
            SetPref(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Existence is tested by Key; Update then writes the whole object, replacing every column
        /// of the matching row.
        /// </summary>
        public void InsertOrUpdatePref(SQLiteConnection connection, PrefType appPref)
        {
            if (connection.Table<PrefType>().Any(p => p.Key.Equals(appPref.Key)))
            {
                connection.Update(appPref);
            }
            else
            {
                connection.Insert(appPref);
            }
        }

        public void DeletePref(string key)
        {
            // Deletes the row whose primary key equals key; an unknown key deletes nothing.
            _dataManager.Perform(connection => { connection.Delete<PrefType>(key); });
        }
    }
}
