/*
 * Names of properties attached to log entries, covering server and deployment, panel and user,
 * status code, and device security details.
 */
using CoreLibrary.Data.Model;

namespace CoreLibrary.App.Logging
{
    public static class LogPropertyKeys
    {
        public const string Property = "Property";

        public const string StatusCode = "StatusCode";

        public const string AppFamily = "AppFamily";

        public const string ServerUrl = "ServerUrl";

        public const string DeploymentUrl = "DeploymentUrl";

        public const string UserName = "UserName";

	    public const string PortalCode = "PortalCode";

        public const string PanelId = "PanelId";

		public const string PanelistId = "PanelistId";

        public const string DeviceEncrypted = "DeviceEncrypted";

        /// <summary>
        /// For these two keys the constant name says Support while the value says Supported. The
        /// value string, not the constant name, is the property key.
        /// </summary>
        public const string DeviceSupportCipherSuites = "DeviceSupportedCipherSuites";

        public const string DeviceSupportSslProtocol = "DeviceSupportedSslProtocol";

	    public const string SyncTaskType = "SyncTaskType";
    }
}
