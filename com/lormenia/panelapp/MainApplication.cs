/*
 * Runs one-time startup when Android creates the application: it stores the application context
 * statically, initializes logging and the panel core, registers connectivity and activity
 * lifecycle callbacks, then schedules background sync.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using CoreLibrary.App.Logging;
using CoreLibrary.App;
using CoreLibrary.Utils;

namespace com.lormenia.panelapp
{
    [Application (Name = "com.lormenia.panelapp.MainApplication")]
    public class MainApplication : global::Android.App.Application
    {
        private static global::Android.Content.Context _context;

        public static global::Android.Content.Context AppContext => _context;

        /// <summary>
        /// Xamarin.Android uses this constructor when the Java runtime creates the object, so it
        /// must keep this signature.
        /// </summary>
        public MainApplication(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnCreate ()
        {
            base.OnCreate ();
            // The static context works as a once-only guard, so the setup below never repeats
            // within a process.
            if (_context == null)
            {
                _context = ApplicationContext;
                    
                    MobileUtils.FixCertificateIssue();
                    
                    EventLogger.Initialize(new AndroidLogChecker());
                    PanelMobile.Instance.Initialize(new AndroidInitializer(FilesDir.Parent));

                    RegisterNetworkManager();

                    RegisterActivityLifecycleCallbacks(new AndroidActivityLifeCycleManager());

                    // This relies on AppContext, which was assigned at the start of this block.
                    services.SyncJobService.ScheduleSyncJobService(AppContext);
            }
        }

        private void RegisterNetworkManager()
        {
            var connectivityManager = (global::Android.Net.ConnectivityManager)_context.GetSystemService("connectivity");

            // RegisterDefaultNetworkCallback needs API level 24 (Android N), so older versions
            // instead register against a request that requires internet capability.
            if (utils.AndroidUtils.CheckSupports(BuildVersionCodes.N))
                connectivityManager.RegisterDefaultNetworkCallback(new utils.NetworkManager());
            else
            {
                var networkRequest = new global::Android.Net.NetworkRequest.Builder()
                        .AddCapability(global::Android.Net.NetCapability.Internet)
                        .Build();

                connectivityManager.RegisterNetworkCallback(networkRequest, new utils.NetworkManager());
            }
        }
    }
}
