// Stand-in for the Android platform: Android.Content (Context, Intent, broadcasts, dialogs' interface),
// Android.Content.PM (package manager, permissions) and Android.Content.Res (resources, configuration, assets).
// Assets are the app's Assets/ folder beside its assembly; FilesDir is a folder of this run.
using System;
using System.IO;
using Android.OS;
using StandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string LocationService = "location";
        public const string WifiService = "wifi";
        public const string TelephonyService = "phone";
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";
        public const string JobSchedulerService = "jobscheduler";
        public const string InputMethodService = "input_method";

        public Context ApplicationContext => Phone.App;
        public string PackageName => Phone.Package;
        public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();
        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();
        public Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public Java.IO.File FilesDir => new Java.IO.File(Directory.CreateDirectory(Path.Combine(Phone.DataDir, "files")).FullName);

        public virtual Java.Lang.Object GetSystemService(string name) => Phone.SystemService(name, this);
        public void StartActivity(Intent intent) => Phone.StartActivity(intent, null, -1);
    }

    public class ContextWrapper : Context { }

    public sealed class ContentResolver : Java.Lang.Object { }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Java.Lang.Class cls) { ClassName = cls.Name; }
        internal ComponentName(string cls) { ClassName = cls; }
        public string ClassName { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        internal Bundle Extras = new Bundle();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context context, Type type) { Component = new ComponentName(context, Java.Lang.Class.FromType(type)); }
        public Intent(Intent other)
        {
            Action = other.Action; Data = other.Data; Type = other.Type; Component = other.Component;
            Extras = new Bundle(other.Extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ComponentName Component { get; set; }

        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent PutExtra(string name, int value) { Extras.Values[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { Extras.Values[name] = value; return this; }
        public int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras.Values[ExtraIntent] = target;
            return chooser;
        }

        // Android's filterEquals: the parts that identify an intent (not its extras).
        internal string Key => $"{Action}|{Data}|{Type}|{Component?.ClassName}";
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public string Name { get; set; }
    }

    public interface IDialogInterface { }

    public enum DialogButtonType { Positive = -1, Negative = -2 }

    public class DialogClickEventArgs : EventArgs { }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0, Denied = -1 }

    [Flags]
    public enum PackageInfoFlags { }

    public sealed class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            // A package other than the app's gives null in this stub, where Android throws
            // PackageManager.NameNotFoundException. The flags are ignored.
            return packageName != Phone.Package ? null : new PackageInfo { VersionName = Phone.VersionName };
        }

        public bool HasSystemFeature(string name) => Phone.Features.Contains(name);
    }
}

namespace Android.Content.Res
{
    public enum Orientation { Portrait = 1, Landscape = 2 }

    public sealed class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale => Java.Util.Locale.Default;
        /// <summary>
        /// These are fixed values: the stub always reports portrait and a smallest screen width of
        /// 360 dp. Android reports the device's own values and changes the orientation as the
        /// device turns.
        /// </summary>
        public Orientation Orientation => Orientation.Portrait;
        public int SmallestScreenWidthDp => 360;
    }

    public sealed class Resources : Java.Lang.Object
    {
        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }

    public sealed class AssetManager : Java.Lang.Object
    {
        /// <summary>
        /// A missing asset throws System.IO.FileNotFoundException here, not the
        /// Java.IO.FileNotFoundException that Android's binding gives.
        /// </summary>
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(Phone.AppDir, "Assets", fileName));
    }
}

namespace Android.Util
{
    // The stand-in phone's screen: density 1 (mdpi).
    public sealed class DisplayMetrics : Java.Lang.Object
    {
        public float Density => 1f;
    }
}
