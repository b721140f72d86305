/*
 * Android-side constants: a notification request code preference key, the notification channel id,
 * an activity request code, an intent extra key, job service ids, and modal types.
 */
namespace com.lormenia.panelapp 
{
	public static class AndroidAppPrefKeys
	{
		public const string NotificationRequestCode = "androidappprefkeys_notificationrequestcode";
	}

    public static class NotificationChannelId
    {
        public const string DefaultNotificationChannelId = "DefaultNotificationChannelId";
    }

	public static class AndroidActivityRequestCodes
    {
		public const int SurveyFileChooser = 100;
    }

    public static class AndroidIntentExtraKeys
    {
        public const string LocationsList = "LocationsList";
    } 

    /// <summary>
    /// Ids 1 to 4 are distinct, one per job intent service, so work for one service is not keyed
    /// under another's id.
    /// </summary>
    public static class JobIntentServiceId
    {
        public const int SyncJobServiceId = 1;
        public const int GeofenceTransitionJobId = 2;
        public const int ActivityRecognitionJobId = 3;
        public const int GeofenceRegistrationJobId = 4;
    }

     public enum ModalType
    {
       Info,
       Error
    }
}
