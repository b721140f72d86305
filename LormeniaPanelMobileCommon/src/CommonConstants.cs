/*
 * Panel-side version strings and enums. PlatformType has explicit values, so reordering its
 * members does not change them, unlike the other two enums here.
 */
namespace Lormenia.Panel.Mobile.Common
{
	public static class CommonConstants
	{
		public const string LormeniaPanelMobileRestServicesLatestApiVersion = "v1";
		public const string LormeniaPanelMobileRestServicesApiVersions = "v1";

		public enum EventLogCategory
		{
            Sync,
            Application,
			SurveyEngine,
			SurveyEngineUrlInterceptor,
			Connectivity,
			DeviceManager,
			GeoLocation
		}

        public enum EventLogType
        {
            Info,
            Error
        }

		public enum PlatformType
		{
			Unknown = 0,
			iOS = 1,
			Android = 2,
			Windows = 3
		}
	}
}
