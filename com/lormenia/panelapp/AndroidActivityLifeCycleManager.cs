/*
 * Treats the app as backgrounded when the started-activity count reaches zero. The counter is
 * static, so every instance and IsApplicationInBackground share it. Counting only happens once
 * these callbacks are registered with the Application.
 */
using Android.App;
using Android.OS;

namespace com.lormenia.panelapp
{
    /// <summary>
    /// Counts the app's started activities: with none, the app is in the background.
    /// </summary>
    public class AndroidActivityLifeCycleManager : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        private static int _startedActivities;

        public static bool IsApplicationInBackground()
        {
            // Example: two activities started and then one stopped leaves 1, so the app still
            // counts as in the foreground.
            return _startedActivities == 0;
        }

        public void OnActivityStarted(Activity activity)
        {
            // Only start and stop change the count; the other callbacks are empty.
            _startedActivities++;
        }

        public void OnActivityStopped(Activity activity)
        {
            _startedActivities--;
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }
    }
}
