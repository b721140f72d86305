/*
 * Stores and reads the history of location scripts that were run, kept as
 * LocationTriggerScriptHistory rows whose Created value is in ticks; every database access goes
 * through the base class Perform callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;

namespace CoreLibrary
{
    public class LocationTriggerScriptDataManager : CoreDatabaseManager
    {
        public void InsertLocationTriggerScripting(LocationTriggerScriptHistory locationTrigger)
        {
            Perform(connection => { connection.Insert(locationTrigger); });
        }

        /// <summary>
        /// Deletes, one by one by id, every row whose Created ticks are earlier than now minus the
        /// given days. Example: 30 removes rows older than 30 days; 0 removes everything created
        /// before this moment.
        /// </summary>
        public void DeleteLocationHistory(int locationHistoryToCleanUpInDays)
        {
            var deleteLocationHistoryEntriesOlderThanDate = DateTime.Now;
            deleteLocationHistoryEntriesOlderThanDate = deleteLocationHistoryEntriesOlderThanDate.AddDays(-locationHistoryToCleanUpInDays);

            var locationHistoryEntriesToDelete = new List<LocationTriggerScriptHistory>();
            var ticks = deleteLocationHistoryEntriesOlderThanDate.Ticks;
            Perform(connection =>
            {
                locationHistoryEntriesToDelete = connection.Table<LocationTriggerScriptHistory>().Where(l => l.Created < ticks).ToList();
                foreach (var item in locationHistoryEntriesToDelete)
                {
                    connection.Delete<LocationTriggerScriptHistory>(item.LocationHistoryId);
                }
            });
        }

        /// <summary>
        /// Index 0 is the newest row by Created and 1 the one before it; returns null when the
        /// table has no more than index rows.
        /// </summary>
        public LocationTriggerScriptHistory GetLastLocationTrigger(int index)
        {
            LocationTriggerScriptHistory result = null;
            Perform(connection =>
            {
                if (connection.Table<LocationTriggerScriptHistory>().Count() > index)
                {
                    result = connection.Table<LocationTriggerScriptHistory>().OrderByDescending(p => p.Created).Skip(index).First();
                }
            });
            return result;
        }
    }
}
