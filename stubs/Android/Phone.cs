// Stand-in for the Android platform: the phone itself (not an Android API). It holds what Android's system
// keeps for the app: its manifest and resources, the activity stack, dialogs, notifications, permissions,
// network, GPS, Bluetooth and beacons in range, and the main (UI) thread. The host program drives it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AndroidHost")]

namespace StandIn
{
    public static class Phone
    {
        public const string AndroidNs = "http://schemas.android.com/apk/res/android";
        private static Handler _ui;
        private static readonly Dictionary<string, Dictionary<int, string>> Names = new Dictionary<string, Dictionary<int, string>>();
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

        public static string AppDir { get; } = AppContext.BaseDirectory;
        public static string DataDir { get; private set; }
        public static string Package { get; private set; }
        public static string VersionName { get; private set; }
        public static Application App { get; private set; }
        public static Type ResourceClass { get; private set; }
        public static string LauncherActivity { get; private set; }
        public static IReadOnlyList<string> Permissions { get; private set; } = new string[0];
        public static readonly HashSet<string> Features = new HashSet<string>
            { "android.hardware.bluetooth", "android.hardware.bluetooth_le", "android.hardware.location", "android.hardware.location.gps", "android.hardware.wifi" };

        /// <summary>Where the phone prints what happens (one line a fact). Standard output unless the host sets it.</summary>
        public static Action<string> Output = Console.WriteLine;

        public static readonly List<Activity> Stack = new List<Activity>();
        public static readonly List<(Activity from, int requestCode, Intent intent)> Pending = new List<(Activity, int, Intent)>();
        public static readonly List<string> Beacons = new List<string>();
        public static bool Foreground { get; private set; } = true;
        public static Activity Top => Stack.LastOrDefault(a => !a.IsFinishing);
        /// <summary>The top activity while the app is in front and no request for a result covers it; else null.</summary>
        public static Activity Front => Foreground && Pending.Count == 0 ? Top : null;
        internal static readonly List<Application.IActivityLifecycleCallbacks> Lifecycle = new List<Application.IActivityLifecycleCallbacks>();

        internal static readonly Android.Net.ConnectivityManager Connectivity = new Android.Net.ConnectivityManager();
        public static readonly Android.Locations.LocationManager Location = new Android.Locations.LocationManager();
        public static readonly NotificationManager Notifications = new NotificationManager();
        private static readonly Android.App.Job.JobScheduler Jobs = new Android.App.Job.JobScheduler();
        private static readonly Android.Net.Wifi.WifiManager Wifi = new Android.Net.Wifi.WifiManager();
        private static readonly Android.Telephony.TelephonyManager Telephony = new Android.Telephony.TelephonyManager();
        private static readonly Android.Views.InputMethods.InputMethodManager Keyboard = new Android.Views.InputMethods.InputMethodManager();

        // ---- the main thread ----

        public static void Post(Action action) => (_ui ??= new Handler(Looper.MainLooper)).Post(action);

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public static void Run(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) { action(); return; }
            System.Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(() => { try { action(); } catch (System.Exception e) { error = e; } finally { done.Set(); } });
            done.Wait();
            if (error != null) ExceptionDispatchInfo.Throw(error);
        }

        /// <summary>Waits until the UI thread has nothing to run now.</summary>
        public static void Idle()
        {
            for (int quiet = 0; quiet < 3; quiet = Looper.MainLooper.IsIdle() ? quiet + 1 : 0) Thread.Sleep(20);
        }

        public static void Print(string line) { lock (Output) Output(line); }

        internal static void Crash(System.Exception e)
        {
            Print($"crash: {e.GetType().Name}: {e.Message}");
            Console.Error.WriteLine(e);
        }

        // ---- the app: manifest, classes, resources ----

        /// <summary>Installs the app from its output folder (manifest, resources, assets), creates its Application and starts the launcher.
        /// Its data go to dataDir (default: a new folder).</summary>
        public static void Boot(string dataDir = null)
        {
            // Without dataDir each boot gets a fresh folder, so files the app writes do not
            // outlast the run as they would on a device.
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            var manifest = XDocument.Load(Path.Combine(AppDir, "Properties", "AndroidManifest.xml")).Root;
            XNamespace a = AndroidNs;
            Package = (string)manifest.Attribute("package");
            VersionName = (string)manifest.Attribute(a + "versionName");
            Permissions = manifest.Elements("uses-permission").Select(p => (string)p.Attribute(a + "name")).ToList();
            var application = manifest.Element("application");
            LauncherActivity = application?.Elements("activity").Where(e =>
                    e.Descendants("action").Any(x => (string)x.Attribute(a + "name") == Intent.ActionMain) &&
                    e.Descendants("category").Any(x => (string)x.Attribute(a + "name") == Intent.CategoryLauncher))
                .Select(e => Qualify((string)e.Attribute(a + "name"))).FirstOrDefault();
            var appName = Qualify((string)application.Attribute(a + "name"));
            var appType = FindType(appName) ?? LoadAndFind(appName) ?? throw new TypeLoadException("Application class not found: " + appName);
            ResourceClass = appType.Assembly.GetType(Package + ".Resource");
            Run(() =>
            {
                App = (Application)Activator.CreateInstance(appType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
                App.OnCreate();
                if (LauncherActivity != null) StartActivity(new Intent { Component = new ComponentName(LauncherActivity) }, null, -1);
            });
            Idle();
        }

        private static string Qualify(string name) => name == null ? null : name.StartsWith(".") ? Package + name : name;

        private static Type LoadAndFind(string javaName)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetName().Name).ToHashSet();
            foreach (var dll in Directory.GetFiles(AppDir, "*.dll"))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(dll);
                    if (loaded.Contains(name.Name)) continue;
                    try { Assembly.Load(name); } catch (FileNotFoundException) { Assembly.LoadFrom(dll); }
                }
                catch (System.Exception) { }
            }
            return FindType(javaName);
        }

        public static string JavaName(Type type) =>
            type.GetCustomAttributes().Select(a => a.GetType().GetProperty("Name")?.GetValue(a) as string).FirstOrDefault(n => n != null) ?? type.FullName;

        public static Type FindType(string javaName)
        {
            lock (Types) return Types.TryGetValue(javaName, out var t) && t != null ? t : Types[javaName] = Search(javaName);
        }

        private static Type Search(string javaName)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic))
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var t = types.FirstOrDefault(x => x.FullName == javaName) ?? types.FirstOrDefault(x => x.IsClass && JavaName(x) == javaName);
                if (t != null) return t;
            }
            return null;
        }

        // A layout element: an Android.Widget class, or the app's own view by its full name.
        internal static Type ViewType(string name)
        {
            var t = name.Contains('.') ? FindType(name) : typeof(View).Assembly.GetType("Android.Widget." + name);
            return t != null && typeof(View).IsAssignableFrom(t) ? t : throw new Java.Lang.Exception("Binary XML file: Error inflating class " + name);
        }

        /// <summary>The value of the app's Resource.KIND.NAME (KIND: Layout, Id, Drawable, String...).</summary>
        public static int ResId(string kind, string name)
        {
            var field = ResourceClass?.GetNestedType(kind)?.GetField(name);
            return field == null ? throw new KeyNotFoundException($"Resource.{kind}.{name}") : (int)field.GetValue(null);
        }

        /// <summary>The name of the app's resource with that id, or null.</summary>
        public static string ResName(string kind, int id)
        {
            lock (Names)
            {
                if (!Names.TryGetValue(kind, out var map))
                {
                    map = new Dictionary<int, string>();
                    foreach (var f in ResourceClass?.GetNestedType(kind)?.GetFields() ?? new FieldInfo[0])
                        if (f.FieldType == typeof(int)) map[(int)f.GetValue(null)] = f.Name;
                    Names[kind] = map;
                }
                return map.TryGetValue(id, out var name) ? name : null;
            }
        }

        internal static XDocument LayoutXml(int id)
        {
            var name = ResName("Layout", id) ?? throw new Java.Lang.Exception($"Resources$NotFoundException: layout 0x{id:x}");
            return XDocument.Load(Path.Combine(AppDir, "Resources", "layout", name + ".xml"));
        }

        internal static Java.Lang.Object SystemService(string name, Context context) => name switch
        {
            Context.ConnectivityService => Connectivity,
            Context.LocationService => Location,
            Context.WifiService => Wifi,
            Context.TelephonyService => Telephony,
            Context.LayoutInflaterService => new LayoutInflater(context),
            Context.NotificationService => Notifications,
            Context.JobSchedulerService => Jobs,
            Context.InputMethodService => Keyboard,
            _ => null,
        };

        // ---- permissions ----

        // The user grants every request for a permission the manifest declares.
        internal static void RequestPermissions(string[] permissions, Action<string[], Permission[]> result)
        {
            var grants = permissions.Select(p => Permissions.Contains(p) ? Permission.Granted : Permission.Denied).ToArray();
            for (int i = 0; i < permissions.Length; i++)
                Print($"permission {(grants[i] == Permission.Granted ? "granted" : "denied (not in the manifest)")}: {permissions[i]}");
            Post(() => result(permissions, grants));
        }

        // ---- activities ----

        internal static void Notify(Action<Application.IActivityLifecycleCallbacks> call)
        {
            foreach (var c in Lifecycle.ToArray()) call(c);
        }

        internal static void StartActivity(Intent intent, Activity from, int requestCode) => Post(() =>
        {
            var type = intent.Component == null ? null : FindType(intent.Component.ClassName);
            // No ActivityNotFoundException is ever thrown here. An intent that names no activity
            // of the app is treated as handled by another app, and one started for a result waits
            // in Pending until AnswerPending.
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                var what = intent.Action == Intent.ActionChooser && intent.Extras.Values.TryGetValue(Intent.ExtraIntent, out var inner)
                    ? $"chooser for {((Intent)inner).Action} {((Intent)inner).Type}" : $"{intent.Action} {intent.Data}";
                if (requestCode < 0 || from == null) { Print("opened outside the app: " + what.Trim()); return; }
                Pending.Add((from, requestCode, intent));
                Print($"pending: request {requestCode}: {what.Trim()}");
                Reconcile();
                return;
            }
            var activity = (Activity)Activator.CreateInstance(type);
            Stack.Add(activity);
            Foreground = true;
            Reconcile();
        });

        /// <summary>Brings every activity to its state: the top one resumed while the app is in front, the others stopped, finished ones destroyed.</summary>
        public static void Reconcile()
        {
            var top = Top;
            bool front = Front != null;
            foreach (var a in Stack.ToList()) if (a != top && a.State == 3) a.MoveTo(2);
            top?.MoveTo(front ? 3 : 1);
            foreach (var a in Stack.ToList()) if (a != top && a.State > 1) a.MoveTo(1);
            foreach (var a in Stack.Where(a => a.IsFinishing).ToList()) { a.MoveTo(-1); Stack.Remove(a); }
        }

        /// <summary>Answers the oldest activity started for a result.</summary>
        public static bool AnswerPending(Result result, Intent data)
        {
            if (Pending.Count == 0) return false;
            var (from, code, _) = Pending[0];
            Pending.RemoveAt(0);
            if (from.State >= 0) from.DeliverResult(code, result, data);
            Reconcile();
            return true;
        }

        /// <summary>The app goes to the background (home) or comes back (open).</summary>
        public static void SetForeground(bool front)
        {
            Foreground = front;
            if (front && Top == null && LauncherActivity != null)
                StartActivity(new Intent { Component = new ComponentName(LauncherActivity) }, null, -1);
            else Reconcile();
        }

        // ---- broadcasts and the device ----

        internal static void Broadcast(Intent intent) => Post(() =>
        {
            var type = intent.Component == null ? null : FindType(intent.Component.ClassName);
            // Only intents that name a receiver class reach it, with a new receiver instance each
            // time and the Application as context. An intent carrying only an action reaches no
            // one, whereas Android also delivers such broadcasts to matching receivers.
            if (type != null) ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(App, intent);
        });

        public static void SetNetwork(Android.Net.TransportType? transport) => Connectivity.Switch(transport);
        public static void SetBluetooth(bool on) => Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Switch(on);

        public static void SetLocation(double latitude, double longitude) =>
            Location.Deliver(new Android.Locations.Location
                { Latitude = latitude, Longitude = longitude });

        /// <summary>A beacon ("UUID MAJOR MINOR") comes into or goes out of range.</summary>
        public static void SetBeacon(string uuid, int major, int minor, bool inRange)
        {
            var beacon = $"{Guid.Parse(uuid)} {major} {minor}";
            if (inRange ? Beacons.Contains(beacon) : !Beacons.Remove(beacon)) return;
            if (inRange) Beacons.Add(beacon);
            Android.Bluetooth.BluetoothAdapter.DefaultAdapter.BluetoothLeScanner?.Beacon(beacon, inRange);
        }

        /// <summary>The notifications shown, oldest first: (title, text).</summary>
        public static IList<(string title, string text)> ShownNotifications
        {
            get { lock (Notifications.Shown) return Notifications.Shown.Select(s => (s.n.Title, s.n.Text)).ToList(); }
        }

        /// <summary>Taps notification N (1 = oldest): its content intent is sent, and it goes if it auto-cancels.</summary>
        public static bool TapNotification(int n)
        {
            (int id, Notification notification) shown;
            lock (Notifications.Shown)
            {
                if (n < 1 || n > Notifications.Shown.Count) return false;
                shown = Notifications.Shown[n - 1];
                if (shown.notification.AutoCancel) Notifications.Shown.RemoveAt(n - 1);
            }
            Foreground = true;
            shown.notification.ContentIntent?.Send();
            return true;
        }
    }
}
