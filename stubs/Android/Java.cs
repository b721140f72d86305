// Stand-in for the Android platform: the Java runtime binding (Java.Lang, Java.IO, Java.Net, Java.Util,
// Android.Runtime), Android.Util logging, device identifiers (Android.Provider, Android.Telephony) and the
// Google advertising-id client, which answers that no advertising id is available (a device without Play services).
using System;
using System.Linq;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose() { }
        // A managed array handed to Java (as for IValueCallback.OnReceiveValue).
        public static implicit operator Object(Object[] value) => value == null ? null : new JavaArray(value);
    }

    public sealed class JavaArray : Object
    {
        public JavaArray(Object[] items) { Items = items; }
        public Object[] Items { get; }
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message) { }
    }

    public sealed class Class : Object
    {
        internal Class(Type type) { Type = type; }
        internal Type Type { get; }
        public string Name => StandIn.Phone.JavaName(Type);
        public static Class FromType(Type type) => new Class(type);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private readonly string _path;
        public File(string path) { _path = System.IO.Path.GetFullPath(path); }
        public string AbsolutePath => _path;
        public string Parent => System.IO.Path.GetDirectoryName(_path);
    }
}

namespace Java.Util
{
    public interface IEnumeration
    {
        bool HasMoreElements { get; }
        Java.Lang.Object NextElement();
    }

    public static class Collections
    {
        public static System.Collections.IList List(IEnumeration e)
        {
            var list = new System.Collections.ArrayList();
            while (e != null && e.HasMoreElements) list.Add(e.NextElement());
            return list;
        }
    }

    public sealed class Locale : Java.Lang.Object
    {
        internal Locale(string language) { Language = language; }
        public string Language { get; }
        // Java maps the C/POSIX locale (the invariant culture here) to English.
        internal static Locale Default
        {
            get
            {
                var lang = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                return new Locale(lang == "iv" ? "en" : lang);
            }
        }
    }
}

namespace Java.Net
{
    // The machine's own network interfaces.
    public sealed class NetworkInterface : Java.Lang.Object
    {
        private readonly System.Net.NetworkInformation.NetworkInterface _nic;
        private NetworkInterface(System.Net.NetworkInformation.NetworkInterface nic) { _nic = nic; }
        public string Name => _nic.Name;

        public byte[] GetHardwareAddress()
        {
            var bytes = _nic.GetPhysicalAddress().GetAddressBytes();
            return bytes.Length == 0 ? null : bytes;
        }

        public static Java.Util.IEnumeration NetworkInterfaces =>
            new Enumeration(System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Select(n => (Java.Lang.Object)new NetworkInterface(n)).ToArray());

        private sealed class Enumeration : Java.Lang.Object, Java.Util.IEnumeration
        {
            private readonly Java.Lang.Object[] _items;
            private int _next;
            public Enumeration(Java.Lang.Object[] items) { _items = items; }
            public bool HasMoreElements => _next < _items.Length;
            public Java.Lang.Object NextElement() => _items[_next++];
        }
    }
}

namespace Android.Util
{
    // Logcat: written to standard error, so that standard output keeps what the screen shows.
    public static class Log
    {
        private static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level}/{tag}: {msg}");
            return msg?.Length ?? 0;
        }
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
    }

    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            // The Android id of this machine: 64 bits of its machine id, as hex.
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                if (name != AndroidId || !System.IO.File.Exists("/etc/machine-id")) return null;
                var id = System.IO.File.ReadAllText("/etc/machine-id").Trim();
                return id.Length >= 16 ? id.Substring(0, 16) : null;
            }
        }
    }
}

namespace Android.Telephony
{
    // This device has no telephony radio: no device id.
    public sealed class TelephonyManager : Java.Lang.Object
    {
        public string DeviceId => null;
    }
}

namespace Google.Ads.Identifier
{
    // Stand-in for the Play services advertising-id client: this device has no Play services, so no id.
    public static class AdvertisingIdClient
    {
        public sealed class Info
        {
            public string Id { get; internal set; }
        }

        public static Info GetAdvertisingIdInfo(Android.Content.Context context) => new Info { Id = null };
    }
}
