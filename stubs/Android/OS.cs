// Stand-in for the Android platform: Android.OS (Bundle, the main looper and its Handler, Message, Build).
// The main looper is one UI thread owned by the host: every Handler post and RunOnUiThread runs on it, in order.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public enum BuildVersionCodes { M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29 }

    public static class Build
    {
        public static class VERSION
        {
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
        public bool ContainsKey(string key) => Values.ContainsKey(key);
        public void PutString(string key, string value) => Values[key] = value;
        public string GetString(string key) => Values.TryGetValue(key, out var v) ? v as string : null;
        public int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public bool GetBoolean(string key, bool defaultValue = false) => Values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
    }

    public sealed class Message : Java.Lang.Object
    {
        public int What { get; set; }
    }

    public static class SystemClock
    {
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        public static long UptimeMillis() => Clock.ElapsedMilliseconds;
    }

    public sealed class Looper : Java.Lang.Object
    {
        private sealed class Entry { public long Due; public long Seq; public Handler Handler; public Action Run; public Message Msg; }

        private static Looper _main;
        private static readonly object Gate = new object();
        private readonly List<Entry> _queue = new List<Entry>();
        private long _seq;
        private bool _busy;
        internal readonly Thread Thread;

        private Looper()
        {
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public static Looper MainLooper { get { lock (Gate) return _main ??= new Looper(); } }

        public static Looper MyLooper() => _main != null && Thread.CurrentThread == _main.Thread ? _main : null;

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        internal void Enqueue(Handler handler, Action run, Message msg, long delayMillis)
        {
            lock (_queue)
            {
                var e = new Entry { Due = SystemClock.UptimeMillis() + Math.Max(0, delayMillis), Seq = _seq++, Handler = handler, Run = run, Msg = msg };
                int i = _queue.FindIndex(x => x.Due > e.Due);
                _queue.Insert(i < 0 ? _queue.Count : i, e);
                Monitor.PulseAll(_queue);
            }
        }

        internal void Remove(Handler handler, Func<Action, Message, bool> match)
        {
            lock (_queue) _queue.RemoveAll(e => e.Handler == handler && match(e.Run, e.Msg));
        }

        // True when nothing is running and nothing is due within the given time.
        internal bool IsIdle(long withinMillis = 0)
        {
            lock (_queue) return !_busy && (_queue.Count == 0 || _queue[0].Due > SystemClock.UptimeMillis() + withinMillis);
        }

        private void Loop()
        {
            while (true)
            {
                Entry next;
                lock (_queue)
                {
                    while (_queue.Count == 0 || _queue[0].Due > SystemClock.UptimeMillis())
                        Monitor.Wait(_queue, _queue.Count == 0 ? 1000 : (int)Math.Max(1, _queue[0].Due - SystemClock.UptimeMillis()));
                    next = _queue[0];
                    _queue.RemoveAt(0);
                    _busy = true;
                }
                try
                {
                    if (next.Run != null) next.Run();
                    else next.Handler.HandleMessage(next.Msg);
                }
                catch (System.Exception e) { StandIn.Phone.Crash(e); }
                finally { lock (_queue) _busy = false; }
            }
        }
    }

    public class Handler : Java.Lang.Object
    {
        public Handler() : this(Looper.MyLooper() ?? throw new Java.Lang.Exception("Can't create handler inside thread that has not called Looper.prepare()")) { }
        public Handler(Looper looper) { Looper = looper; }
        public Looper Looper { get; }

        public virtual void HandleMessage(Message msg) { }

        public bool Post(Action action) => PostDelayed(action, 0);
        public bool PostDelayed(Action action, long delayMillis) { Looper.Enqueue(this, action, null, delayMillis); return true; }
        public void RemoveMessages(int what) => Looper.Remove(this, (a, m) => m != null && m.What == what);
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => Looper.Remove(this, (a, m) => token == null);
    }
}
