/*
 * Holds a fixed snapshot of one trigger: the location, its action scripts, the trigger type and
 * the local time the snapshot was made. IsValidScript lets a caller check that the action actually
 * has a script for a given trigger before anything runs it.
 */
using System;
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.Data.Model;

namespace CoreLibrary.Geofencing
{
    /// <summary>
    /// Container to capture the current location
    /// </summary>
    public class LocationDataContainer
    {
        private Location _location;
        private LocationAction _locationAction;
        private DateTime _created;
        private LocationTriggerType _triggerType;

        /// <summary>
        /// Location used by location trigger to determine whether to trigger a survey or script.
        /// </summary>
        public Location Location
        {
            get { return _location; }
        }

        /// <summary>
        /// Definition of the location action
        /// </summary>
        public LocationAction LocationAction
        {
            get { return _locationAction; }
        }

        /// <summary>
        /// Container creation time
        /// </summary>
        public DateTime Created
        {
            get { return _created; }
        }

        /// <summary>
        /// Trigger type
        /// </summary>
        public LocationTriggerType LocationTriggerType
        {
            get { return _triggerType; }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="location"></param>
        /// <param name="locationAction"></param>
        /// <param name="triggerType"></param>
        public LocationDataContainer(
            Location location,
            LocationAction locationAction,
            LocationTriggerType triggerType)
        {
            _location = location;
            _locationAction = locationAction;
            // This is local clock time, taken when the container is built rather than when a
            // script runs.
            _created = DateTime.Now;
            _triggerType = triggerType;
        }

        /// <summary>
        /// Returns true if the trigger has value
        /// </summary>
        /// <param name="triggerType">trigger type</param>
        /// <returns>true if the script is avlaible</returns>
        public bool IsValidScript(LocationTriggerType triggerType)
        {
            // A null action skips the switch and falls through to the log and false.
            if(_locationAction != null)
            {
                switch(triggerType)
                {
                    case LocationTriggerType.Enter:
                        // An action with an empty script returns false directly from here. Only
                        // the null-action and unknown-trigger cases reach the "Invalid Script"
                        // log. Example: Enter with OnEnterScript "" gives false with no log entry.
                        return !string.IsNullOrEmpty(_locationAction.OnEnterScript);
                    case LocationTriggerType.Exit:
                        return !string.IsNullOrEmpty(_locationAction.OnExitScript);
                }
            }
            // Reached only when the action is null or the trigger type is neither Enter nor Exit.
            EventLogger.AppInfo("Invalid Script", Location);
            return false;
        }
    }
}
