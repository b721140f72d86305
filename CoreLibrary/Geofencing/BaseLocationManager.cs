/*
 * Bridges platform location callbacks to the app's location scripts: subclasses supply the
 * platform beacon, geofence, GPS and timer calls, while this base class decides which stored
 * locations are watched and what happens on a trigger. RegisterLocations reloads the nearest
 * stored locations and splits them into beacon and geofence sets under one static lock. Enter and
 * exit callbacks build a LocationDataContainer. Beacon triggers are recorded and run their script
 * at once, while geofence triggers go through CreateTimerForTrigger and OnTriggerTimerElapsed,
 * which wait 15 seconds and run the script only if the trigger is still the latest for its
 * location. GPS updates store the position, may queue a location download, then re-register
 * locations.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using CoreLibrary.Sychronization;
using CoreLibrary.Sychronization.Task;

namespace CoreLibrary.Geofencing
{
    public abstract class BaseLocationManager : ILocationManager
    {
        /// <summary>
        /// Static, so registrations from every instance of any subclass are serialized, not just
        /// calls on one object.
        /// </summary>
        private static object _registerLock = new object();
        /// <summary>
        /// Debounce window for geofence triggers in milliseconds (15 s), used both as the minimum
        /// age of the previous trigger and as the delay before a script runs.
        /// </summary>
        private const int TimeToWaitForLocationTriggerMillis = 15000;

        public abstract int DesiredNumberOfLocations { get; }
        public abstract void StartBeacons(List<Location> beaconLocations);

        public abstract void ResetBeacons(List<Location> beaconLocations);

        public abstract void StopBeacons(List<Location> beaconLocations);

        public abstract void StartGeofences(List<Location> geofenceLocations);

        public abstract void ResetGeofences(List<Location> geofenceLocations);

        public abstract void StopGeofences(List<Location> geofenceLocations);

        public abstract void StartGpsUpdates();

        public abstract void StopGpsUpdates();

        public abstract double DistanceBetweenCoordinates(double latitude1, double longitude1, double latitude2, double longitude2);
        /// <summary>
        /// Each platform implements this; it must run action once after delay milliseconds, and the
        /// geofence debounce depends on it.
        /// </summary>
        protected abstract void DelayedActionOnBackgroundThread(int delay, Action action);

        /// <summary>
        /// Re-registers from what is already stored, without replacing the stored location list
        /// first.
        /// </summary>
        public void RegisterLocations()
        {
            RegisterLocations(null);
        }

        /// <summary>
        /// Optionally replaces the stored locations, then asks the data manager for the nearest
        /// ones and hands them to the platform reset calls. Replacing and reading happen under the
        /// same lock, so one caller's reset cannot interleave with another caller's read.
        /// </summary>
        public void RegisterLocations(List<Location> locations)
        {
            lock (_registerLock)
            {
                var dataManager = new LocationDataManager();

                if (locations != null)
                {
                    dataManager.ResetLocations(locations);
                }

                var nearestLocations = dataManager.GetNearestLocations();

                // A location is a beacon when its UUID is non-null and non-empty; the next line
                // takes exactly the complement, so each nearest location lands in one list only.
                // Example: UUIDs "abc", null and "" give one beacon and two geofences.
                ResetBeacons(nearestLocations.Where(l => l.UUID != null && !l.UUID.Equals("")).ToList());
                ResetGeofences(nearestLocations.Where(l => l.UUID == null || l.UUID.Equals("")).ToList());
            }
        }

        /// <summary>
        /// These four parameterless overloads load the beacon or geofence set from the database and
        /// forward it to the platform-specific overload of the same name.
        /// </summary>
        public void StartBeacons()
        {
            var locations = new LocationDataManager().GetBeaconLocations();
            StartBeacons(locations);
        }

        public void StopBeacons()
        {
            var locations = new LocationDataManager().GetBeaconLocations();
            StopBeacons(locations);
        }

        public void StartGeofences()
        {
            var locations = new LocationDataManager().GetGeofenceLocations();
            StartGeofences(locations);
        }

        public void StopGeofences()
        {
            var locations = new LocationDataManager().GetGeofenceLocations();
            StopGeofences(locations);
        }

        /// <summary>
        /// Called by the platform when a region is entered. A missing location or action stops here
        /// after CreateLocationDataContainer logs it, and an invalid Enter script does nothing at
        /// all.
        /// </summary>
        protected virtual void OnLocationEntered(int locationId)
        {
            var locationDataContainer = CreateLocationDataContainer(locationId, LocationTriggerType.Enter);
            if (locationDataContainer == null) return;

            if (locationDataContainer.IsValidScript(LocationTriggerType.Enter))
            {
                // Beacon entries are acted on immediately: the trigger is recorded as not ignored,
                // the script run is recorded, and the script manager is told.
                if (locationDataContainer.Location.IsBeacon)
                {
                    EventLogger.AppInfo("Entered Beacon Region", locationDataContainer.Location);

                    new LocationTriggerDataManager().InsertLocationTrigger(new LocationTriggerHistory()
                    {
                        LocationId = locationDataContainer.Location.LocationId,
                        TriggerType = locationDataContainer.LocationTriggerType,
                        Created = locationDataContainer.Created.Ticks,
                        TriggerIgnored = false
                    });

                    new LocationTriggerScriptDataManager().InsertLocationTriggerScripting(new LocationTriggerScriptHistory()
                    {
                        LocationId = locationDataContainer.Location.LocationId,
                        TriggerType = locationDataContainer.LocationTriggerType,
                        Created = locationDataContainer.Created.Ticks,
                    });

                    PanelMobile.Instance.GetService<ILocationScriptManager>().OnEnter(locationDataContainer);
                }
                else
                {
                    //new geofence has been entered, start a timer, if still within location registration radius after timeout, execute script
                    CreateTimerForTrigger("Entered Geofence", locationDataContainer);
                }
            }
        }

        /// <summary>
        /// Mirror of OnLocationEntered for exits, with the same null and script checks and the same
        /// beacon-versus-geofence split, ending in OnExit instead of OnEnter.
        /// </summary>
        protected virtual void OnLocationExit(int locationId)
        {
            var locationDataContainer = CreateLocationDataContainer(locationId, LocationTriggerType.Exit);
            if (locationDataContainer == null) return;

            if (locationDataContainer.IsValidScript(LocationTriggerType.Exit))
            {
                if (locationDataContainer.Location.IsBeacon)
                {
                    EventLogger.AppInfo("Exited Beacon Region", locationDataContainer.Location);

                    new LocationTriggerDataManager().InsertLocationTrigger(new LocationTriggerHistory()
                    {
                        LocationId = locationDataContainer.Location.LocationId,
                        TriggerType = locationDataContainer.LocationTriggerType,
                        Created = locationDataContainer.Created.Ticks,
                        TriggerIgnored = false
                    });

                    new LocationTriggerScriptDataManager().InsertLocationTriggerScripting(new LocationTriggerScriptHistory()
                    {
                        LocationId = locationDataContainer.Location.LocationId,
                        TriggerType = locationDataContainer.LocationTriggerType,
                        Created = locationDataContainer.Created.Ticks,
                    });

                    PanelMobile.Instance.GetService<ILocationScriptManager>().OnExit(locationDataContainer);
                }
                else
                {
                    //new geofence has been exited, start a timer, if still outside location registration radius after timeout, execute script
                    CreateTimerForTrigger("Exited Geofence", locationDataContainer);
                }
            }
        }

        /// <summary>
        /// Debounces a geofence trigger. When the data manager reports the previous trigger for
        /// this location as older than the window, a delayed check is scheduled; otherwise the
        /// trigger is only logged as ignored. Either way a history row is written with the matching
        /// TriggerIgnored flag, so the next call's age check counts this trigger too.
        /// </summary>
        private void CreateTimerForTrigger(string logString, LocationDataContainer locationDataContainer)
        {
            var location = locationDataContainer.Location;
            var ignored = false;
            // Declared before the lambda so the lambda captures the variable itself;
            // OnTriggerTimerElapsed later reads the row assigned in the insert below, not this
            // null.
            LocationTriggerHistory trigger = null;
            //check to see if that is the last trigger for this location
            if (new LocationTriggerDataManager().ValidateLastLocationTriggerIsOlder(location.LocationId, TimeToWaitForLocationTriggerMillis))
            {
                EventLogger.AppInfo($"{logString}: script will fire in {TimeToWaitForLocationTriggerMillis}ms", location);
                DelayedActionOnBackgroundThread(TimeToWaitForLocationTriggerMillis, () => OnTriggerTimerElapsed(locationDataContainer, logString, trigger));
            }
            else
            {
                ignored = true;
                EventLogger.AppInfo($"{logString}: ignored as location already triggered in last {TimeToWaitForLocationTriggerMillis}ms", location);
            }

            // The assignment inside the call both stores the row and fills the captured trigger
            // variable used by the delayed check.
            new LocationTriggerDataManager().InsertLocationTrigger(trigger = new LocationTriggerHistory()
            {
                LocationId = locationDataContainer.Location.LocationId,
                TriggerType = locationDataContainer.LocationTriggerType,
                Created = locationDataContainer.Created.Ticks,
                TriggerIgnored = ignored
            });
        }

        /// <summary>
        /// Runs after the delay. If the data manager confirms this container's Created time is
        /// still the latest trigger for the location, the script run is recorded and OnEnter or
        /// OnExit is called by trigger type; otherwise the row written by CreateTimerForTrigger is
        /// flagged as ignored after all.
        /// </summary>
        private void OnTriggerTimerElapsed(LocationDataContainer locationDataContainer, string logString, LocationTriggerHistory trigger)
        {
            if (new LocationTriggerDataManager().ValidateIsLastTriggerDateForLocation(locationDataContainer.Location.LocationId, locationDataContainer.Created))
            {
                //no newer trigger for location, it is for sure in the location, run scripts
                EventLogger.AppInfo($"{logString}: executed", locationDataContainer.Location);

                new LocationTriggerScriptDataManager().InsertLocationTriggerScripting(new LocationTriggerScriptHistory()
                {
                    LocationId = locationDataContainer.Location.LocationId,
                    TriggerType = locationDataContainer.LocationTriggerType,
                    Created = locationDataContainer.Created.Ticks,
                });

                if (locationDataContainer.LocationTriggerType == LocationTriggerType.Enter)
                {
                    PanelMobile.Instance.GetService<ILocationScriptManager>().OnEnter(locationDataContainer);
                }
                else
                {
                    PanelMobile.Instance.GetService<ILocationScriptManager>().OnExit(locationDataContainer);
                }
            }
            else
            {
                //trigger has been update for location, it should not execute as it denotes that the user is not in the location
                EventLogger.AppInfo($"{logString}: ignored as location already triggered in last {TimeToWaitForLocationTriggerMillis}ms of initial trigger", locationDataContainer.Location);
                // Relies on trigger having been assigned by the insert in CreateTimerForTrigger
                // before this timer fired.
                new LocationTriggerDataManager().UpdateLocationTriggerIgnored(trigger.LocationTriggerId, true);
            }
        }

        /// <summary>
        /// Returns null after logging an error when either the location id or the action for the
        /// location's SurveyId is not found, so callers need only a null check.
        /// </summary>
        private LocationDataContainer CreateLocationDataContainer(int locationId, LocationTriggerType triggerType)
        {
            var location = new LocationDataManager().GetLocation(locationId);
            if (location != null)
            {
                var action = new LocationActionDataManager().GetLocationAction(location.SurveyId);

                if (action == null)
                {
                    EventLogger.AppError("Location triggered, but cannot find action for SurveyId: " + location.SurveyId + " in database", location);
                    return null;
                }

                return new LocationDataContainer(location, action, triggerType);
            }

            EventLogger.AppError($"Location triggered, but cannot find LocationId: {locationId} in database");

            return null;
        }

        /// <summary>
        /// Called by the platform with each new position. Both coordinates are stored with the
        /// invariant culture so they parse the same whatever the device locale.
        /// </summary>
        protected virtual void OnGpsUpdate(double latitude, double longitude)
        {
            ConsoleLogger.Info($"GPS Coordinates updated. [{latitude}; {longitude}]");

            var dataManager = new AppPrefDataManager();
            dataManager.SetPref(new List<AppPref>()
            {
                new AppPref()
                {
                    Key = "appprefkeys_currentlatitude",
                    Value = latitude.ToString(CultureInfo.InvariantCulture)
                },
                new AppPref()
                {
                    Key = "appprefkeys_currentlongitude",
                    Value = longitude.ToString(CultureInfo.InvariantCulture)
                }
            });

            var lastDownloadLat = dataManager.GetPref("appprefkeys_lastlocationsdownloadlatitude");
            var lastDownloadLong = dataManager.GetPref("appprefkeys_lastlocationsdownloadlongitude");

            // A download is queued when no earlier download position is stored, or when the new
            // position is more than 1000 units of DistanceBetweenCoordinates away from it.
            // Example: with both prefs missing, the first GPS update always queues one.
            if (lastDownloadLat == null || lastDownloadLong == null || DistanceBetweenCoordinates(lastDownloadLat.GetDouble(), lastDownloadLong.GetDouble(), latitude, longitude) > 1000)
            {
                PanelMobile.Instance.GetService<ISyncTaskService>().AddSyncTask(new DownloadLocationsTask
                {
                    PanelId = PanelMobile.Instance.GetService<PanelServerManager>().GetPanelId()
                });
            }
            // Goes through the registered ILocationManager service rather than this instance, and
            // re-registers from stored data without a new list.
            PanelMobile.Instance.GetService<ILocationManager>().RegisterLocations();
        }
    }
}
