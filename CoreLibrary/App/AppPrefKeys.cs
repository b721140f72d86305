/*
 * Holds the string keys under which app-level settings are stored and read back. These settings
 * cover the chosen server, the panel, login and token state, and the last known coordinates.
 */
namespace CoreLibrary.App
{
    /// <summary>
    /// Each value is the lookup key itself, so changing a string means a setting saved under the
    /// old string is no longer found through that constant.
    /// </summary>
    public static class AppPrefKeys
    {
        public const string ServerUrl = "appprefkeys_serverurl";
        public const string PanelId = "appprefkeys_panelid";
        public const string CurrentSurveyUrl = "appprefkeys_currentsurveyurl";
        public const string PortalCode = "appprefkeys_portalcode";
        public const string CustomServerUrl = "appprefkeys_customserverurl";

        public const string IsConnectedOnce = "appprefkeys_isconnectedonce";
        public const string IsUrlSelectedOnce = "appprefkeys_isurlselectedonce";
        public const string AuthenticationTicket = "appprefkeys_authenticationticket";
        public const string DeploymentUrl = "appprefkeys_deploymenturl";
        public const string EncryptedPanelistToken = "appprefkeys_encrpytedpanelisttoken";
		public const string CurrentWebLoginStatus = "appprefkeys_currentwebloginsetatus";
        public const string LastLocationsUpdateDateTime = "appprefkeys_lastlocationssyncdate";
        public const string LastLocationsDownloadLatitude = "appprefkeys_lastlocationsdownloadlatitude";
        public const string LastLocationsDownloadLongitude = "appprefkeys_lastlocationsdownloadlongitude";
		public const string CurrentPanelistId = "appprefkeys_currentpanelistid";
		public const string CurrentUsername = "appprefkeys_currentusername";

        /// <summary>
        /// Current and last logged positions are each kept as separate latitude and longitude keys,
        /// apart from the last locations download pair above.
        /// </summary>
        public const string CurrentLatitude = "appprefkeys_currentlatitude";
        public const string CurrentLongitude = "appprefkeys_currentlongitude";
        public const string LastLoggedLatitude = "appprefkeys_lastloggedlatitude";
        public const string LastLoggedLongitude = "appprefkeys_lastloggedlongitude";
    }
}
