/*
 * Holds device-level preference keys, cookie names, a custom HTTP header name and the payload keys
 * read from push messages.
 */
namespace CoreLibrary.App
{
	public static class DevicePrefKeys
	{
		public const string DeviceId = "devprefkeys_deviceId_2";
        public const string PushId = "deviceprefkeys_pushid";
        public const string HardwareId = "deviceprefkeys_hardwareId";
        public const string CellularData = "deviceprefkeys_cellulardata";
        public const string LastDatabaseSchemaVersion = "deviceprefkeys_lastdatabaseschemaversion";
        public const string IsOldLocationTableDropped = "deviceprefkeys_isoldlocationtabledropped";
        public const string AdvertisingId = "advertisingid";
	}

	public static class PanelCookies
	{
        public const string Portal = "CommunityPortal_PanelApp";
        public const string Horizons = "CommunityPortal";
	}
    /// <summary>
    /// Header name used to carry the authentication value on HTTP requests.
    /// </summary>
    public static class PanelHttpHeader
    {
        public const string XLormeniaAuthentication = "X-Lormenia-Authentication";
    }

    /// <summary>
    /// IosAps and IosAlert name the nested aps dictionary and its alert entry in an iOS
    /// notification payload.
    /// </summary>
    public static class PushKeys
    {
        public const string StartSurveyUrl = "surveyurl";
        public const string Body = "body";
		public const string SubTitle = "subtitle";
		public const string IosAps = "aps";
		public const string IosAlert = "alert";
    }
}
