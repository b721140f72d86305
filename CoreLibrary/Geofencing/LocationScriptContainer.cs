/*
 * Exposes native functions and objects to location scripts running in a shared Jint engine. The
 * constructor registers the global functions once, along with the device, locationList,
 * locationHistoryList and dataStore objects. Before each script run, SetLocationData stores the
 * current trigger and rebinds the location object. The script functions use that stored trigger
 * for log entries and for the location id when starting or scheduling surveys. They report their
 * own failures by notification and log instead of throwing back into the script.
 */
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using CoreLibrary.Scheduler;
using CoreLibrary.Scripting;
using Jint;
using System;
using System.Diagnostics;
using System.Web;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.App.Presenters;

namespace CoreLibrary.Geofencing
{
    public class LocationScriptContainer
    {

        /// <summary>
        /// Set by SetLocationData and read by every script function, so it must be set before a
        /// script runs. Between runs it keeps the last trigger.
        /// </summary>
        private LocationDataContainer _currentLocationData;
        private Engine _jint;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="jint">JS interpreter instance</param>
        public LocationScriptContainer(Engine jint)
        {
            _jint = jint;
            InitScriptFunctions(jint);
        }

        public void SetLocationData(LocationDataContainer locationData)
        {
            _currentLocationData = locationData;
            // Rebinding replaces the previous trigger's location object, so a script only sees the
            // location of the trigger that started it.
            _jint.SetValue("location", new LocationScriptObject(locationData.Location)); //inject the location value when execute script
        }

        #region private functions

        /// <summary>
        /// Injecting location script help method
        /// </summary>
        /// <param name="jint"></param>
        private void InitScriptFunctions(Engine jint)
        {
            // Jint turns each delegate into a global JavaScript function with the same parameters,
            // e.g. startSurvey(message, delayInSeconds, minDurationInLocation, queryString).
            jint.SetValue("displayMessage", new Action<string>(DisplayMessage));
            jint.SetValue("startSurvey", new Action<string, int, int, string>(StartSurvey));
            jint.SetValue("startOpenSurvey", new Action<string, string, int, int, string>(StartOpenSurvey));
            jint.SetValue("isSurveyInProgress", new Func<bool>(IsSurveyInProgress));
            jint.SetValue("encodeQueryString", new Func<string, string>(EncodeQueryString));

            //device attribute
            jint.SetValue("device", new Device());
            // These helper objects hold no state of their own. Each method reads the services or
            // the database at the moment the script calls it.
            jint.SetValue("locationList", new LocationList());
            jint.SetValue("locationHistoryList", new LocationHistoryList());
            jint.SetValue("dataStore", new DataStore());
        }



        #region script help methods

        /// <summary>
        /// Display a message to the user
        /// </summary>
        /// <param name="message"></param>
        public void DisplayMessage(string message)
        {
            try
            {
                EventLogger.AppInfo("Display message", _currentLocationData.Location);
                // In the background the message becomes a system notification. In the foreground
                // it goes as a modal to the portal and activity log presenters, and it is
                // discarded if delivery fails.
                if (PanelMobile.Instance.GetService<IDeviceManager>().IsAppInBackground)
                {
                    PanelMobile.Instance.GetService<INotificationManager>().DisplayNotification(message);
                }
                else
                {
                    MessageHub.Open.SendMessage(MessageFactory.CreateScriptFunctionDisplayModal(message), MessageDeliverFailAction.Discard, typeof(PanelPortalWebPresenter), typeof(ActivityLogPresenter));
                }
            }
            catch (Exception e)
            {
                //show an Notification for tracing
                PanelMobile.Instance.GetService<INotificationManager>().DisplayNotification("(ERROR - DisplayMessage): " + e.Message + " " + e.StackTrace);
                // The error is shown as a notification with the stack trace and also logged. The
                // script keeps running because nothing is rethrown.
                EventLogger.AppError("Display message script function error", _currentLocationData.Location, e);
            }
        }

        /// <summary>
        /// Start a partial score using the locationConfig.SurveyId
        /// </summary>
        /// <param name="message"></param>
        /// <param name="delayInSeconds"></param>
        /// <param name="minDurationInLocation"></param>
        public void StartSurvey(string message, int delayInSeconds, int minDurationInLocation, string queryString)
        {
            // Declared outside the try so the catch can include the survey details in its error
            // log.
            string surveyDetailMessage = string.Empty;

            try
            {
                //restrict the trigger delay up to 10 minutes
                int delayInSecondsTrimmed = (delayInSeconds > LocationScriptConstants.MaxStartSurveyDelayInSecond ? LocationScriptConstants.MaxStartSurveyDelayInSecond : delayInSeconds);

                // Built from the capped delay, so a request of 900 seconds logs "Delay: 600s".
                surveyDetailMessage = GetSurveyString(minDurationInLocation, delayInSecondsTrimmed);

                //when trigger survey, we should use the template origin surveyId
                if (delayInSecondsTrimmed < LocationScriptConstants.MinStartSurveyDelayInSecond)
                {
                    // Delays under 10 seconds, including zero and negative values, start the
                    // survey now. The survey id is empty because the Panel launch type makes the
                    // helper use the location's own SurveyId. Success is logged only when the
                    // helper reports that the survey was queued.
                    if (LocationScriptHelper.StartSurvey(_currentLocationData.Location.LocationId, minDurationInLocation, "", SurveyLaunchType.Panel, queryString, message))
                    {
                        EventLogger.AppInfo("Start panel survey: " + surveyDetailMessage, _currentLocationData.Location);
                    }
                }
                else
                {
                    // Delays from 10 to 600 seconds become a scheduled job that carries all
                    // arguments and the location id, so the later start does not depend on which
                    // trigger is current then. Example: delayInSeconds 900 is capped to 600 and
                    // scheduled, while 45 is scheduled as 45.
                    PanelMobile.Instance.GetService<IScheduledJobService>().AddScheduledJob(ScheduledJobInfoFactory.CreateScriptFunctionStartSurveyJob(message, delayInSecondsTrimmed, minDurationInLocation, queryString, _currentLocationData.Location.LocationId, SurveyLaunchType.Panel, ""));
                    EventLogger.AppInfo("Schedule panel survey job: " + surveyDetailMessage, _currentLocationData.Location);
                }
            }
            catch (Exception e)
            {
                //show an Notification for tracing
                PanelMobile.Instance.GetService<INotificationManager>().DisplayNotification("(ERROR - StartSurvey): " + e.Message + " " + e.StackTrace);
                EventLogger.AppError("StartSurvey script function error: " + surveyDetailMessage, _currentLocationData.Location, e);
            }
        }

        /// <summary>
        /// Start a open score using a surveyId override
        /// </summary>
        /// <param name="surveyId"></param>
        /// <param name="message"></param>
        /// <param name="delayInSeconds"></param>
        /// <param name="minDurationInLocation"></param>
        public void StartOpenSurvey(string surveyId, string message, int delayInSeconds, int minDurationInLocation, string queryString)
        {
            string surveyDetailMessage = string.Empty;

            try
            {
                //restrict the trigger delay up to 10 minutes
                int delayInSecondsTrimmed = (delayInSeconds > LocationScriptConstants.MaxStartSurveyDelayInSecond ? LocationScriptConstants.MaxStartSurveyDelayInSecond : delayInSeconds);

                // Here the log string also names the override survey id, e.g. "Triggered SurveyId:
                // S1, Delay: 30s, MinDuration: 120".
                surveyDetailMessage = GetSurveyString(minDurationInLocation, delayInSecondsTrimmed, surveyId);

                if (delayInSecondsTrimmed < LocationScriptConstants.MinStartSurveyDelayInSecond)
                {
                    // Uses the same 10-second split as StartSurvey, but with the Open launch type,
                    // so the helper launches the passed surveyId instead of the location's.
                    if (LocationScriptHelper.StartSurvey(_currentLocationData.Location.LocationId, minDurationInLocation, surveyId, SurveyLaunchType.Open, queryString, message))
                    {
                        EventLogger.AppInfo("Start open survey: " + surveyDetailMessage, _currentLocationData.Location);
                    }
                }
                else
                {
                    // The scheduled job keeps the override surveyId, so the deferred launch opens
                    // the same survey.
                    PanelMobile.Instance.GetService<IScheduledJobService>().AddScheduledJob(ScheduledJobInfoFactory.CreateScriptFunctionStartSurveyJob(message, delayInSecondsTrimmed, minDurationInLocation, queryString, _currentLocationData.Location.LocationId, SurveyLaunchType.Open, surveyId));
                    EventLogger.AppInfo("Schedule open survey job: " + surveyDetailMessage, _currentLocationData.Location);
                }
            }
            catch (Exception e)
            {
                //show an Notification for tracing
                PanelMobile.Instance.GetService<INotificationManager>().DisplayNotification("(ERROR - StartOpenSurvey): " + e.Message + " " + e.StackTrace);
                EventLogger.AppError("StartOpenSurvey script function error: " + surveyDetailMessage, _currentLocationData.Location, e);
            }
        }

        /// <summary>
        /// Asks the portal presenter synchronously. The answer is read back from the same message
        /// object after SendMessage returns, so it depends on the presenter filling
        /// MessageParamKey.IsSurveyInProgress during delivery.
        /// </summary>
        public bool IsSurveyInProgress()
        {
            var surveyInProgressMessage = MessageFactory.CreateScriptFunctionIsSurveyInProgress();

            MessageHub.Open.SendMessage(surveyInProgressMessage, MessageDeliverFailAction.Discard, typeof(PanelPortalWebPresenter));
            return (bool)surveyInProgressMessage.Get(MessageParamKey.IsSurveyInProgress);
        }

        /// <summary>
        /// URL-encodes text for use in a query string, e.g. "a b&amp;c" becomes "a+b%26c".
        /// </summary>
        public string EncodeQueryString(string query)
        {
            return HttpUtility.UrlEncode(query);
        }

        #endregion

        #region private helper methods

        /// <summary>
        /// Constructs the log message for the start of a survey
        /// </summary>
        /// <param name="minDurationInLocation"></param>
        /// <param name="delay"></param>
        /// <returns></returns>
        private string GetSurveyString(int minDurationInLocation, int delay, string triggeredSurveyId = null)
        {
            // Adds the survey id prefix only when one is given: (120, 30, null) gives "Delay: 30s,
            // MinDuration: 120".
            return (!string.IsNullOrEmpty(triggeredSurveyId) ? "Triggered SurveyId: " + triggeredSurveyId + ", " : string.Empty) + string.Format(
                                "Delay: {0}s, MinDuration: {1}",
                                delay,
                                minDurationInLocation);
        }
        #endregion

        #endregion


        #region java script object classes

        /// <summary>
        /// Script Object class
        /// </summary>
        private class LocationScriptObject
        {
            /// <summary>
            /// The script wrapper around one Location. String getters return "" in place of null,
            /// so scripts never receive null from them. Numeric getters return the stored values
            /// for geofences and beacons alike.
            /// </summary>
            private Location _currentLocation;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="location">CLocaitonConfig</param>
            public LocationScriptObject(Location location)
            {
                _currentLocation = location;
            }

            //getLabel (returns location label)
            public string getLabel()
            {
                return _currentLocation.Label ?? "";
            }

            //getAddress (returns location address)
            public string getAddress()
            {
                return _currentLocation.Address ?? "";
            }

            //getSurveyId (returns the survey id)
            public string getSurveyId()
            {
                return _currentLocation.SurveyId ?? "";
            }

            //getIdentifier (returns the location identifier)
            public string getIdentifier()
            {
                return _currentLocation.Identifier ?? "";
            }

            //CLocation specific
            //getLatitude (returns the latitude if Location only)
            public double getLatitude()
            {
                // Returned for any kind of location, so on a beacon this is just the stored field
                // value.
                return _currentLocation.Latitude;
            }

            //getLongitude (returns the longitude if Location only)
            public double getLongitude()
            {
                return _currentLocation.Longitude;
            }

            //getRadius (returns the radius if Location only)
            public double getRadius()
            {
                return _currentLocation.Radius;
            }

            //CBeacon specific
            //getBeaconUuid (returns the Beacon UUID if Beacon only)  
            public string getBeaconUuid()
            {
                return _currentLocation.UUID ?? "";
            }

            //getBeaconMajor (returns the Beacon Major if Beacon only)
            public int getBeaconMajor()
            {
                // Like the coordinates, returned for any kind of location.
                return _currentLocation.BeaconMajor;
            }

            //getBeaconMinor (returns the Beacon Minor if Beacon only)
            public int getBeaconMinor()
            {
                return _currentLocation.BeaconMinor;
            }

            //isBeacon (returns the Beacon property)
            public bool isBeacon()
            {
                return _currentLocation.IsBeacon;
            }

            //isGeofence (returns true if the Geofence(CLocation))
            public bool isGeofence()
            {
                // Always the opposite of isBeacon, so every location is exactly one of the two.
                return !_currentLocation.IsBeacon;
            }
        }

        /// <summary>
        /// Script-facing device information. Each call looks the service up again, so it reflects
        /// the current state rather than a value captured at registration.
        /// </summary>
        private class Device
        {
            public string getLanguageCode()
            {
                return PanelMobile.Instance.GetService<IDeviceManager>().LanguageCode;
            }

            public string getUsername()
            {
                return PanelMobile.Instance.GetService<PanelistManager>().GetUsername();
            }

            public int getPanelistId()
            {
                return PanelMobile.Instance.GetService<PanelistManager>().GetPanelistId();
            }
        }

		/// <summary>
		/// Lets a script look up any stored location by id. An unknown id returns null to the
		/// script.
		/// </summary>
		class LocationList   //LocationMap
        {
            public LocationScriptObject getLocation(int locationId)
            {
                var dm = new LocationDataManager();
                var loc = dm.GetLocation(locationId);
                if (loc != null)
                    return new LocationScriptObject(loc);
                return null;
            } 
        }

		/// <summary>
		/// Each get reads the database again through GetLastLocationTrigger with the script's index
		/// and wraps the record, or returns null when there is none.
		/// </summary>
		class LocationHistoryList //this is a list, so plurality works here.
        {
            public LocationHistory get(int index)
            {
                var dm = new LocationTriggerScriptDataManager();
                var history = dm.GetLastLocationTrigger(index);
                if (history != null)
                    return new LocationHistory(history);
                return null;
            }
        }

		class LocationHistory  //LocationHistoryMap
        {
            private LocationTriggerScriptHistory _locationTriggerHistory;

            public LocationHistory(LocationTriggerScriptHistory locationTriggerHistory)
            {
                _locationTriggerHistory = locationTriggerHistory;
            }

            //LocationTrigger.getEvent
            public string getEvent()
            {
                // Only Enter maps to "OnEnter"; every other trigger type reads as "OnExit".
                return (_locationTriggerHistory.TriggerType == LocationTriggerType.Enter) ? "OnEnter" : "OnExit";
            }

            //LocationTrigger.getLocationId
            public int getLocationId()
            {
                return _locationTriggerHistory.LocationId;
            }

            //LocationTrigger.getCreated
            public DateTime getCreated()
            {
                // Treats the stored Created value as a tick count for the DateTime constructor.
                return new DateTime(_locationTriggerHistory.Created);
            }
        }

        /// <summary>
        /// A persistent string key-value store for scripts. get returns null for a missing key, and
        /// set with a null value deletes the key instead of storing it.
        /// </summary>
        class DataStore
        {
            public string get(string key)
            {
                var value = new ScriptPrefDataManager().GetPref(key);
                return value != null ? value.Value : null;
            }

            public void set(string key, string value)
            {
                // A null value removes the stored key, so a later get returns null.
                if (value == null)
                {
                    new ScriptPrefDataManager().DeletePref(key);
                    return;
                }
                // Each call creates its own ScriptPrefDataManager; nothing is cached between
                // calls.
                new ScriptPrefDataManager().SetPref(key, value);
            }

            /**
             * KEY pass is null if no value is set
             * deletePref is done on a null value instead
             */
        }

        #endregion
    }
}
