// Stand-in for the Android platform: Android.OS (Bundle, the main looper and its Handler, Message, Build).
// The main looper is one UI thread owned by the host: every Handler post and RunOnUiThread runs on it, in order.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public enum BuildVersionCodes { N = 24, O = 26, Q = 29 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// These are fixed values whatever the host runs on: API level 29 and release "10".
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
            public static string Release => "10";
        }
        public static string Model => Environment.MachineName;
    }

    public interface IBinder { }

    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public Bundle() { }
        internal Bundle(Bundle other) { if (other != null) foreach (var kv in other.Values) Values[kv.Key] = kv.Value; }
        public void PutString(string key, string value) => Values[key] = value;
        public string GetString(string key) => Values.TryGetValue(key, out var v) ? v as string : null;
        public int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public bool GetBoolean(string key, bool defaultValue = false) => Values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
    }

    public sealed class Message : Java.Lang.Object
    {
        public int What { get; set; }
    }

    public sealed class Looper : Java.Lang.Object
    {
        private static Looper _main;
        private static readonly object Gate = new object();
        private readonly List<(Handler handler, Action run)> _queue = new List<(Handler, Action)>();
        private bool _busy;
        internal readonly Thread Thread;

        private Looper()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public static Looper MainLooper { get { lock (Gate) return _main ??= new Looper(); } }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        internal void Enqueue(Handler handler, Action run)
        {
            lock (_queue)
            {
                _queue.Add((handler, run));
                Monitor.PulseAll(_queue);
            }
        }

        internal void Remove(Handler handler)
        {
            lock (_queue) _queue.RemoveAll(e => e.handler == handler);
        }

        // True when nothing is running and nothing is queued.
        internal bool IsIdle()
        {
            lock (_queue) return !_busy && _queue.Count == 0;
        }

        private void Loop()
        {
            while (true)
            {
                Action next;
                lock (_queue)
                {
                    while (_queue.Count == 0) Monitor.Wait(_queue);
                    next = _queue[0].run;
                    _queue.RemoveAt(0);
                    _busy = true;
                }
                // An action that throws is printed as a crash and the loop goes on to the next
                // one. On Android an uncaught exception on the main thread ends the process.
                try { next(); }
                catch (System.Exception e) { StandIn.Phone.Crash(e); }
                finally { lock (_queue) _busy = false; }
            }
        }
    }

    // Posts run on its looper in order. No message is ever sent to it: the app only overrides HandleMessage and removes messages.
    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper) { Looper = looper; }
        public Looper Looper { get; }

        public virtual void HandleMessage(Message msg) { }

        public bool Post(Action action) { Looper.Enqueue(this, action); return true; }
        public void RemoveMessages(int what) { }
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) { if (token == null) Looper.Remove(this); }
    }
}
