/*
 * Builds structured event-log records and stores them through EventLogDataManager. Each static App
 * or Sync method creates a LogBuilder, which at construction captures the server identity and,
 * when logged in, the user identity into a string property map. Callers then chain Category,
 * Exception and Property calls. Log serializes the map to JSON, stamps local time, echoes the
 * message to ConsoleLogger and inserts the record. Initialize must supply the ILogChecker before
 * SyncError runs, because IsOfflineException calls it directly for non-aggregate exceptions.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using Lormenia.Panel.Mobile.Common;
using CoreLibrary.Sychronization.Task;
using static Lormenia.Panel.Mobile.Common.CommonConstants;
using Newtonsoft.Json;
using System.Text;
using System.Net;
using CoreLibrary.App.Configs;
using CoreLibrary.Geofencing;

namespace CoreLibrary.App.Logging
{
    public static class EventLogger
    {
        private static ILogChecker _logChecker;

        public static void Initialize(ILogChecker logChecker)
        {
            _logChecker = logChecker;
        }

        public static void AppInfo(string message)
        {
            new LogBuilder(EventLogType.Info, message)
                .Category(EventLogCategory.Application)
                .Log();
        }

        /// <summary>
        /// The location argument is not passed on. A null message is logged as an empty string.
        /// </summary>
        public static void AppInfo(string message, Location location)
        {
            AppInfo(message ?? "");
        }

        /// <summary>
        /// The crash flag only adds an ErrorType property set to Crash. Otherwise both branches
        /// build the same Application-category error with the exception attached.
        /// </summary>
        public static void AppError(string message, Exception exception = null, bool crash = false)
        {
            if (crash)
            {
                new LogBuilder(EventLogType.Error, message)
                .Category(EventLogCategory.Application)
                .Exception(exception)
				.Property("ErrorType", "Crash")
                .Log();
            }
            else
            {
                new LogBuilder(EventLogType.Error, message)
                .Category(EventLogCategory.Application)
                .Exception(exception)
                .Log();
            }
        }

        /// <summary>
        /// The location argument is dropped, a null message becomes empty, and crash stays false.
        /// </summary>
        public static void AppError(string message, Location location, Exception exception = null)
        {
            AppError(message ?? "", exception);
        }

        /// <summary>
        /// The sync dictionary is flattened into a single Property entry, formatted as key = value
        /// lines by LogBuilder.Property.
        /// </summary>
        public static void SyncInfo(string message, Dictionary<string, object> syncProperty)
        {
            new LogBuilder(EventLogType.Info, message)
                .Category(EventLogCategory.Sync)
                .Property("Property", syncProperty)
                .Log();
        }

        /// <summary>
        /// Failures judged to be offline are recorded as Info rather than Error, so lost
        /// connectivity does not show up as a sync error. The StatusCode property is added only
        /// when GetResponseCode reports that it found one. eventArgs must not be null.
        /// </summary>
        public static void SyncError(string message, Dictionary<string, object> syncProperty, SyncTaskEventArgs eventArgs)
        {
            bool foundStatusCode = false;
            bool isOfflineException = IsOfflineException(eventArgs.FailedExcpetion);
            HttpStatusCode statusCode = eventArgs.GetResponseCode(out foundStatusCode);
            EventLogType type = isOfflineException ? EventLogType.Info : EventLogType.Error;
            LogBuilder builder = new LogBuilder(type, message)
                .Category(EventLogCategory.Sync)
                .Property("Property", syncProperty)
                .Exception(eventArgs.FailedExcpetion);
            if (foundStatusCode)
            {
                builder.Property("StatusCode", (int)statusCode);
            }
            builder.Log();
        }

        /// <summary>
        /// A null exception is not offline. An AggregateException is offline if any inner exception
        /// is, and nested aggregates are checked recursively. Every other exception is judged by
        /// _logChecker.
        /// </summary>
        private static bool IsOfflineException(Exception ex)
        {
            if (ex == null)
            {
                return false;
            }

            if (ex is AggregateException)
            {
                AggregateException aggregateException = (AggregateException)ex;
                foreach (Exception innerEx in aggregateException.InnerExceptions)
                {
                    if (IsOfflineException(innerEx))
                    {
                        return true;
                    }
                }
            }
            else
            {
                return _logChecker.IsOfflineException(ex);
            }
            return false;
        }

        /// <summary>
        /// Beacon locations report UUID, major and minor; other locations report radius. Example
        /// output: LocationId: 5, Label: Home, Location SurveyId: 9, Radius: 100, Distance: 42m.
        /// </summary>
        private static string GetLocationString(Location location)
        {
            return $"LocationId: {location.LocationId}, Label: {location.Label}, Location SurveyId: {location.SurveyId}, " +
                (location.IsBeacon
                    ? $" UUID: {location.UUID}, Major: {location.BeaconMajor}, Minor: {location.BeaconMinor}, "
                    : $"Radius: {location.Radius}, ") + "Distance: " + GetDistanceString(location) + "m";
        }

        /// <summary>
        /// Uses the last position stored in app prefs. If either coordinate pref is missing, the
        /// result is Unavailable. Math.Round uses banker's rounding by default, so 12.5 becomes 12
        /// and 13.5 becomes 14.
        /// </summary>
        private static string GetDistanceString(Location location)
        {
            AppPrefDataManager prefManager = new AppPrefDataManager();
            AppPref latitudePref = prefManager.GetPref("appprefkeys_currentlatitude");
            AppPref longitudePref = prefManager.GetPref("appprefkeys_currentlongitude");

            string distanceString;
            if (latitudePref == null || longitudePref == null)
            {
                distanceString = "Unavailable";
            }
            else
            {
                double distance = PanelMobile.Instance.GetService<ILocationManager>().DistanceBetweenCoordinates(latitudePref.GetDouble(),
                               longitudePref.GetDouble(), location.Latitude, location.Longitude);
                distanceString = Math.Round(distance).ToString();
            }

            return distanceString;
        }

        /// <summary>
        /// Fluent builder for one event-log record. Properties are kept as strings and written out
        /// as a single JSON object by Log.
        /// </summary>
        public class LogBuilder
        {
            private EventLogCategory _category;
            private readonly EventLogType _type;
            private Exception _exception;
            private readonly string _message;
            private readonly Dictionary<string, string> _properties;

            private readonly EventLogDataManager _eventLogDataManager;

			private string AppFamily = "PanelApp";
            /// <summary>
            /// Resolves PanelServerManager and PanelistManager on every construction, so logging
            /// needs both services to be registered. The initializer uses Add, which throws on a
            /// duplicate key, but the five keys here are distinct.
            /// </summary>
            public LogBuilder(EventLogType type, string message)
            {
                var serverManager = PanelMobile.Instance.GetService<PanelServerManager>();
                var panelistManager = PanelMobile.Instance.GetService<PanelistManager>();
                _properties = new Dictionary<string, string>()
                {
					{"AppFamily", AppFamily},
					{"ServerUrl", serverManager.GetPanelServerUrl()},
					{"DeploymentUrl", serverManager.GetDeploymentUrl()},
					{"PanelId", serverManager.GetPanelId()},
					{"PortalCode", serverManager.GetPortalCode()},
                };
                // UserName and PanelistId are attached only while the panelist is logged in.
                if (panelistManager.GetLoginStatus() == LoginStatus.LoggedIn)
                {
					_properties.Add("UserName", panelistManager.GetUsername());
					_properties.Add("PanelistId", panelistManager.GetPanelistId().ToString());
                }
                
                _message = message;
                // The category defaults to Application until Category overrides it.
                _category = EventLogCategory.Application;
                _type = type;
                _eventLogDataManager = new EventLogDataManager();
            }

            public LogBuilder Category(EventLogCategory category)
            {
                _category = category;
                return this;
            }

            public LogBuilder Exception(Exception exception)
            {
                _exception = exception;
                return this;
            }

            /// <summary>
            /// A null value is stored as an empty string. A repeated key overwrites the earlier
            /// value, including the identity entries set in the constructor.
            /// </summary>
            public LogBuilder Property(string key, string value)
            {
                _properties[key] = value == null ? "" : value;
                return this;
            }

            /// <summary>
            /// A null or empty dictionary sets the key to empty whatever the key is. A non-empty
            /// dictionary is formatted only under the key Property; any other key leaves the map
            /// unchanged. Example: {a: 1, b: null} becomes "a = 1\nb = ".
            /// </summary>
            public LogBuilder Property(string key, Dictionary<string,object> infoDictionary)
            {         
                if (infoDictionary == null || infoDictionary.Count == 0)
                {
                    _properties[key] = String.Empty;
                }
                else if(key.Equals("Property"))
                {
                    StringBuilder builder = new StringBuilder();
                    bool isFirst = true;
                    foreach (KeyValuePair<string, object> info in infoDictionary)
                    {
                        if (!isFirst)
                        {
                            builder.Append("\n");
                        }
                        else
                        {
                            isFirst = false;
                        }

                        builder.Append(info.Key);
                        builder.Append(" = ");
                        builder.Append(info.Value != null ? info.Value.ToString() : String.Empty);
                    }
                    _properties[key] = builder.ToString();

                }              
                return this;
            }

            /// <summary>
            /// Invariant culture keeps the digits in a fixed format regardless of device locale.
            /// </summary>
            public LogBuilder Property(string key, int value)
            {
                _properties[key] = value.ToString(CultureInfo.InvariantCulture);
                return this;
            }

            /// <summary>
            /// Each entry overwrites an existing key. Values are stored exactly as given, so null
            /// is not turned into an empty string here, unlike the string overload.
            /// </summary>
            public LogBuilder Properties(Dictionary<string, string> newProperties)
            {
                foreach (var property in newProperties)
                {
                    _properties[property.Key] = property.Value;
                }

                return this;
            }

            /// <summary>
            /// Each call inserts one new record built from the builder's current state.
            /// </summary>
            public void Log()
            {
                var eventLog = new EventLog()
                {
                    Category = _category,
                    Type = _type,
                    Message = _message
                };

                if (_exception == null)
                {
                    eventLog.Exception = "";
                } 
                else 
                {
                    // With no message of its own, the record takes the exception's message.
                    if (string.IsNullOrEmpty(_message))
                    {
                        eventLog.Message = _exception.Message;
                    }
                    // ToString includes the exception type, message and stack trace.
                    eventLog.Exception = _exception.ToString();
                }

                eventLog.Properties = JsonConvert.SerializeObject(_properties);
                // DateTime.Now is local device time, not UTC.
                eventLog.Created = DateTime.Now;

                ConsoleLogger.EventLog(eventLog.Message);
                _eventLogDataManager.InsertEventLog(eventLog);
            }
        }
    }
}
