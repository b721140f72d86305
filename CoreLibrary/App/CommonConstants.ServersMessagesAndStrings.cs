/*
 * Gathers constants shared across the app: regional server addresses and their display names, ids
 * for message types and message parameters, sync and login states, and bridge URL names for web
 * content. It also holds user-facing text, scheduled job ids and the timing limits for location
 * scripts.
 */
namespace CoreLibrary.App
{
    /// <summary>
    /// The UK constant holds the EU address. The Insights and Custom names in ServerNames have no
    /// matching address here.
    /// </summary>
    public static class ServerUrls
    {
        /// <summary>
        /// URL for the EU server.
        /// </summary>
        public const string UK = "https://eu.panelserver.example";
        /// <summary>
        /// URL for the US server.
        /// </summary>
        public const string US = "https://us.panelserver.example";
        /// <summary>
        /// URL for the Australia server.
        /// </summary>
        public const string Australia = "https://au.panelserver.example";
        /// <summary>
        /// URL for the Canada server.
        /// </summary>
        public const string Canada = "https://ca.panelserver.example";
        /// <summary>
        /// URL for the Germany server.
        /// </summary>
        public const string Germany = "https://de.panelserver.example";
        /// <summary>
        /// URL for the Demo server.
        /// </summary>
        public const string Demo = "https://demo.staging.example";
    }

    /// <summary>
    /// Display and selection names; each string equals its constant's identifier.
    /// </summary>
    public static class ServerNames
    {
        /// <summary>
        /// Name for the EU server.
        /// </summary>
        public  const string UK = "UK";
        /// <summary>
        /// Name for the US server.
        /// </summary>
        public  const string US = "US";
        /// <summary>
        /// Name for the Australia server.
        /// </summary>
        public  const string Australia = "Australia";
        /// <summary>
        /// Name for the Canada server.
        /// </summary>
        public  const string Canada = "Canada";
        /// <summary>
        /// Name for the Germany server.
        /// </summary>
        public  const string Germany = "Germany";
        /// <summary>
        /// Name for the Insights server.
        /// </summary>
        public  const string Insights = "Insights";
		/// <summary>
		/// Name for Custom setting.
		/// </summary>
		public  const string Custom = "Custom";
		/// <summary>
		/// Name for the Demo server.
		/// </summary>
		public  const string Demo = "Demo";
    }

    /// <summary>
    /// Numbers are explicit, and 2 to 4 and 7 to 8 are unused, so any code that stores or compares
    /// a message type depends on these exact values.
    /// </summary>
    public enum MessageType
    {
        PushMessageStartSurvey = 0,
        ActivationFinished = 1,

        AndroidBeaconStarted = 5,
        AndroidBeaconStopped = 6,

        ScriptFunctionDisplayModal = 9,
        ScriptFunctionStartSurvey = 10,
        ScriptFunctionIsSurveyInProgress = 11,

        CheckForBluetooth = 12,
        DismissActivityLog = 13,

        SendLogFailed = 14,

        AndroidNavigationBarRefreshWebView = 15,
        AndroidNavigationBarShowDeviceLogging = 16,
        AndroidNavigationBarLoadWebViewUrl = 17,
        AndroidNavigationBarSendDeviceLog = 18,
        AndroidNavigationBarShowWebView = 19,
        AndroidBeaconScanPeriodReset = 20,

        AndroidNavigationBarShowSettings = 21,
        AndroidNavigationBarRefreshSettings = 22,
    }

    /// <summary>
    /// Numbering starts at 4, so 0 through 3, including default(MessageParamKey), match no named
    /// key.
    /// </summary>
    public enum MessageParamKey
    {
        IsDeviceActivated = 4,
        AndroidLocationList = 5,
        ModalMessage = 6,
        LocationSurveyQueryString = 7,
        IsSurveyInProgress = 8,
    }

    /// <summary>
    /// Chooses whether an undeliverable message is dropped or kept in memory.
    /// </summary>
    public enum MessageDeliverFailAction
    {
        Discard,
        SaveOnMemory
    }

    /// <summary>
    /// Values 1 and 5 are unnamed. Ready is 0, so it is also the value of an uninitialised field.
    /// </summary>
    public enum SurveySyncStatus
    {
		Ready = 0,
        Downloading = 2,
        Downloaded = 3,
        Extracting = 4,
        Failed = 6
    }

    /// <summary>
    /// LoggedIn is 0, so a default LoginStatus reads as logged in.
    /// </summary>
    public enum LoginStatus
    {
        LoggedIn = 0,
        LoggedOut = 1
    }

	/// <summary>
	/// Scheme prefix and the data and return parameter names used in web-to-native bridge URLs.
	/// </summary>
	public static class JavaScriptConstants
	{
        public const string Schema = "lormeniamobilebridge://";
        public const string ParamData  = "data";
        public const string ParamReturn = "return";
	}

	/// <summary>
	/// Dialog titles, button labels and warning texts; SendLogFailedWarning ends with a colon and a
	/// space, ready for a reason to follow.
	/// </summary>
	public static class PanelMobileStrings
	{
		public const string Warning = "Warning";
		public const string OK = "OK";
		public const string Cancel = "Cancel";
		public const string TryAgain = "Try Again?";
        public const string SurveyStartFailedSurveyOpen = "Location Triggered Survey could not launch as another survey is open.";
		public const string IosEnableNotificationsWarning = "To be notified of new surveys, please enable notifications for this application.";
		public const string IosEnableLocationServicesWarning = "To participate in location triggered surveys, please enable location services for this application.";
        public const string EnableGPSWarning = "To participate in location triggered surveys, please enable GPS on your device.";
        public const string EnableBlueToothWarning = "To participate in beacon triggered surveys, please turn on Bluetooth.";
		public const string Error = "Error";
		public const string UnableToReachSite = "Unable to reach the Site provided.";
		public const string Loading = "Loading";
		public const string SendLogFailedWarning = "Failed to send log: ";
        public const string SendLogFailedAuthenticationWarning = "Failed to send log because authentication failed.";
        public const string LaunchSurveyFailedNoConnectionWarning = "The survey cannot be accessed because no internet connection is available.";
        public const string ActivationFailed = "Unable to connect to server. Please ensure you have a working internet connection.";
    }

    /// <summary>
    /// String ids for scheduled jobs; their names mirror the ScheduledJobType members.
    /// </summary>
    public static class ScheduledJobId
    {
        public const string DownloadLocations = "download_locations";

        public const string ScriptFunctionStartSurvey = "start_survey";

        public const string CleanUpLocationTriggerScriptHistoryCleanUp = "location_trigger_script_history_clean_up";
        
        public const string UploadEventLogs = "upload_event_logs";
    }

    /// <summary>
    /// Timing bounds, in seconds, for location scripts that start a survey.
    /// </summary>
    public static class LocationScriptConstants
    {
        /// <summary>
        /// The allowed delay therefore runs from 10 seconds up to 600 seconds, which is ten
        /// minutes.
        /// </summary>
        public const int MaxStartSurveyDelayInSecond = 600;
        public const int MinStartSurveyDelayInSecond = 10;
		/// <summary>
		/// A separate minimum of 30 seconds, applied to validation rather than to the delay.
		/// </summary>
		public const int MinStartSurveyValidationInSecond = 30;
    }
    
}
