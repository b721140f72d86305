/*
 * Records location enter and exit trigger history and answers timing questions about it. Created
 * is compared with DateTime.Now.Ticks and Ticks values, so it holds local-time ticks (100 ns
 * units). The GetLastLocationTrigger overloads take an open connection and pick the newest row by
 * Created. The Validate methods run them inside Perform and turn the result into throttling,
 * ordering and minimum-stay checks.
 */
using System;
using System.Linq;
using CoreLibrary.App;
using CoreLibrary.Data.Model;
using SQLite;

namespace CoreLibrary.Data
{
    /// <summary>
    ///     LocationTrigger db manager
    /// </summary>
    public class LocationTriggerDataManager : CoreDatabaseManager
    {
        /// <summary>
        /// Ten million 100 ns ticks make one second; used to turn tick differences into whole
        /// seconds.
        /// </summary>
        private const long TicksPerSecond = 10000000L;

        public void InsertLocationTrigger(LocationTriggerHistory locationTrigger)
        {
            Perform(connection => { connection.Insert(locationTrigger); });
        }

        public LocationTriggerHistory GetLocationTrigger(int locationTriggerId)
        {
            LocationTriggerHistory history = null;
            Perform(delegate (SQLiteConnection connection)
            {
                // If several rows share the id, which one First returns is not fixed by any
                // ordering.
                if (connection.Table<LocationTriggerHistory>().Any(p => p.LocationTriggerId == locationTriggerId))
                {
                    history = connection.Table<LocationTriggerHistory>().First(p => p.LocationTriggerId == locationTriggerId);
                }
            });
            return history;
        }

        /// <summary>
        /// Sets TriggerIgnored on the stored row and saves it. Returns the updated row, or null
        /// when the id is unknown.
        /// </summary>
        public LocationTriggerHistory UpdateLocationTriggerIgnored(int locationTriggerId, bool triggerIgnored)
        {
            LocationTriggerHistory history = null;
            Perform(delegate (SQLiteConnection connection)
            {
                if (connection.Table<LocationTriggerHistory>().Any(p => p.LocationTriggerId == locationTriggerId))
                {
                    history = connection.Table<LocationTriggerHistory>().First(p => p.LocationTriggerId == locationTriggerId);
                    history.TriggerIgnored = triggerIgnored;
                    connection.Update(history);
                }
            });
            return history;
        }

        /// <summary>
        /// Newest history for the location and trigger type, or null when there is none.
        /// </summary>
        public LocationTriggerHistory GetLastLocationTrigger(SQLiteConnection connection, int locationId,
            LocationTriggerType triggerType)
        {
            if (
                connection.Table<LocationTriggerHistory>()
                    .Any(p => p.LocationId == locationId && p.TriggerType == triggerType))
            {
                return
                    connection.Table<LocationTriggerHistory>()
                        .OrderByDescending(p => p.Created)
                        .First(p => p.LocationId == locationId && p.TriggerType == triggerType);
            }
            return null;
        }

        /// <summary>
        /// Same as above, but across every trigger type.
        /// </summary>
        public LocationTriggerHistory GetLastLocationTrigger(SQLiteConnection connection, int locationId)
        {
            if (connection.Table<LocationTriggerHistory>()
                    .Any(p => p.LocationId == locationId))
            {
                return
                    connection.Table<LocationTriggerHistory>()
                        .OrderByDescending(p => p.Created)
                        .First(p => p.LocationId == locationId);
            }
            return null;
        }

        public bool ValidateLastLocationTriggerIsOlder(int locationId, LocationTriggerType triggerType,
            long milliseconds)
        {
            var older = false;
            Perform(connection =>
            {
                var lastTrigger = GetLastLocationTrigger(connection, locationId, triggerType);
                // Example: 60000 ms is 600,000,000 ticks; a trigger created 90 s ago is
                // 900,000,000 ticks old, so the result is true. No previous trigger also counts as
                // older. An age exactly equal to the limit gives false.
                if (lastTrigger == null || DateTime.Now.Ticks - lastTrigger.Created > milliseconds * TimeSpan.TicksPerMillisecond)
                {
                    older = true;
                }
            });
            return older;
        }

        public bool ValidateLastLocationTriggerIsOlder(int locationId, long milliseconds)
        {
            var older = false;
            Perform(connection =>
            {
                var lastTrigger = GetLastLocationTrigger(connection, locationId);
                // Same rule as the typed overload, but against the newest trigger of any type.
                if (lastTrigger == null || DateTime.Now.Ticks - lastTrigger.Created > milliseconds * TimeSpan.TicksPerMillisecond)
                {
                    older = true;
                }
            });
            return older;
        }

        public bool ValidateIsLastTriggerDateForLocation(int locationId, DateTime triggerTime)
        {
            var valid = false;
            Perform(connection =>
            {
                var lastTrigger = GetLastLocationTrigger(connection, locationId);
                // No history gives false here, unlike the methods above. A triggerTime equal to
                // the last Created counts as valid.
                if (lastTrigger != null && triggerTime.Ticks >= lastTrigger.Created)
                {
                    valid = true;
                }
            });
            return valid;
        }

        public bool ValidateMinDuration(int onEnterLocationId, int minDurationInLocationInSeconds)
        {
            var validDuration = false;
            Perform(connection =>
            {
                var lastOnEnterTrigger = GetLastLocationTrigger(connection, onEnterLocationId,
                    LocationTriggerType.Enter);
                // Without an Enter trigger the result stays false.
                if (lastOnEnterTrigger != null)
                {
                    var lastOnEnterDateTicks = lastOnEnterTrigger.Created;
                    LocationTriggerHistory nextOnExitTrigger = null;
                    // Looks for the earliest Exit at or after the last Enter; exits before that
                    // Enter belong to earlier visits.
                    if (
                        connection.Table<LocationTriggerHistory>()
                            .Any(
                                p =>
                                    p.LocationId == onEnterLocationId && p.TriggerType == LocationTriggerType.Exit &&
                                    p.Created >= lastOnEnterDateTicks))
                    {
                        nextOnExitTrigger =
                            connection.Table<LocationTriggerHistory>()
                                .Where(
                                    p =>
                                        p.LocationId == onEnterLocationId &&
                                        p.TriggerType == LocationTriggerType.Exit &&
                                        p.Created >= lastOnEnterDateTicks)
                                .OrderBy(p => p.Created)
                                .First();
                    }

                    if (nextOnExitTrigger == null)
                    {
                        // Still inside, so the stay is measured up to now. Integer division
                        // truncates: with a minimum of 60 s, an entry 59.9 s ago gives 59 and
                        // false.
                        validDuration = (DateTime.Now.Ticks - lastOnEnterDateTicks) / TicksPerSecond >=
                                        minDurationInLocationInSeconds;
                    }
                    else
                    {
                        // Already left, so the stay is the time from Enter to the first following
                        // Exit.
                        validDuration = (nextOnExitTrigger.Created - lastOnEnterDateTicks) / TicksPerSecond >=
                                        minDurationInLocationInSeconds;
                    }
                }
            });
            return validDuration;
        }
    }
}
