/*
 * Posts each message as a new notification on the default channel, and tapping it opens
 * ConsoleActivity. A counter kept in app preferences supplies both the request code and the
 * notification id.
 */
using Android.App;
using Android.Content;
using com.lormenia.panelapp.activities;
using CoreLibrary;
using CoreLibrary.App.Configs;
using CoreLibrary.Data;

namespace com.lormenia.panelapp
{
    /// <summary>
    /// Posts a notification; tapping it opens the console.
    /// </summary>
    public class AndroidNotificationManager : INotificationManager
    {
        public void DisplayNotification(string Message)
        {
            var context = MainApplication.AppContext;
            var appName = ConfigService.Config.Android.AppName;
            var manager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            // Android 8 and later need the channel before posting; creating a channel that already
            // exists keeps it.
            manager.CreateNotificationChannel(new NotificationChannel(NotificationChannelId.DefaultNotificationChannelId,
                                                                      appName, NotificationImportance.Default));

            var prefs = new AppPrefDataManager();
            // Example: a stored 4 gives 5, which is saved back; a stored value that is not an
            // integer makes int.Parse throw.
            var requestCode = int.Parse(prefs.GetPref(AndroidAppPrefKeys.NotificationRequestCode, 0).Value) + 1;
            prefs.SetPref(AndroidAppPrefKeys.NotificationRequestCode, requestCode.ToString());

            // Distinct request codes keep earlier notifications' intents separate, and Android 12
            // and later require a PendingIntent to be marked Immutable or Mutable.
            var intent = PendingIntent.GetActivity(context, requestCode, new Intent(context, typeof(ConsoleActivity)),
                                                   PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);
            var notification = new Notification.Builder(context, NotificationChannelId.DefaultNotificationChannelId)
                .SetSmallIcon(Android.Resource.Drawable.IcDialogInfo)
                .SetContentTitle(appName)
                .SetContentText(Message)
                .SetContentIntent(intent)
                .SetAutoCancel(true)
                .Build();
            // Each call uses a fresh id, so notifications stack instead of replacing each other.
            manager.Notify(requestCode, notification);
        }
    }
}
