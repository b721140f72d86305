// Stand-in for the Android platform: Android.App (Application, Activity, Service, Fragment/FragmentManager with
// transactions and back stack, Dialog/AlertDialog/ProgressDialog, notifications, PendingIntent) and Android.App.Job.
// Lifecycles run on the one UI thread; dialogs belong to their activity; notifications are kept by the phone.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using StandIn;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public string Permission { get; set; }
    }

    public class Application : ContextWrapper
    {
        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public virtual void OnCreate() { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Phone.Lifecycle.Add(callback);

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    public class Activity : ContextWrapper
    {
        // -1 destroyed, 0 new, 1 created/stopped, 2 started, 3 resumed
        internal int State;
        internal readonly List<Dialog> Dialogs = new List<Dialog>();
        private FragmentManager _fragments;

        public bool IsFinishing { get; private set; }
        public FragmentManager FragmentManager => _fragments ??= new FragmentManager(this);
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        internal View ContentView { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnBackPressed() { if (!FragmentManager.PopBackStackImmediate()) Finish(); }

        public void SetContentView(int layoutResId) => ContentView = LayoutInflater.Inflate(layoutResId, null, false);
        public View FindViewById(int id) => ContentView?.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
        /// <summary>
        /// This stub always returns true and changes nothing, whereas Android applies the feature
        /// to the window and throws if content was already added, so hiding the title bar has no
        /// visible effect here.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures featureId) => true;

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action(); else Phone.Post(action);
        }

        public void StartActivityForResult(Intent intent, int requestCode) => Phone.StartActivity(intent, this, requestCode);

        public void Finish()
        {
            IsFinishing = true;
            Phone.Post(Phone.Reconcile);
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        internal void MoveTo(int target)
        {
            while (State < target && State >= 0)
            {
                switch (State)
                {
                    case 0:
                        OnCreate(null); State = 1;
                        Phone.Notify(c => c.OnActivityCreated(this, null));
                        break;
                    case 1:
                        State = 2;
                        Phone.Notify(c => c.OnActivityStarted(this));
                        break;
                    default:
                        OnResume(); State = 3;
                        Phone.Notify(c => c.OnActivityResumed(this));
                        break;
                }
                FragmentManager.Sync();
            }
            while (State > target && State > 0)
            {
                int from = State;
                State = from == 1 && target < 0 ? -1 : from - 1;
                FragmentManager.Sync();
                switch (from)
                {
                    case 3: OnPause(); Phone.Notify(c => c.OnActivityPaused(this)); break;
                    case 2:
                        Phone.Notify(c => c.OnActivityStopped(this));
                        if (IsFinishing) break;
                        var state = new Bundle();
                        foreach (var f in FragmentManager.Added.ToList()) f.OnSaveInstanceState(state);
                        Phone.Notify(c => c.OnActivitySaveInstanceState(this, state));
                        break;
                    default:
                        Phone.Notify(c => c.OnActivityDestroyed(this));
                        Dialogs.Clear();
                        break;
                }
            }
            if (target < 0) State = -1;
        }
    }

    public abstract class Service : ContextWrapper { }

    public enum PopBackStackFlags { None = 0 }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal readonly FragmentManager Manager;
        internal readonly List<(bool add, int container, Fragment fragment)> Ops = new List<(bool, int, Fragment)>();
        internal readonly List<Fragment> Hidden = new List<Fragment>();
        internal bool ToBackStack;
        internal string Name { get; private set; }

        internal FragmentTransaction(FragmentManager manager) { Manager = manager; }

        /// <summary>
        /// The tag is discarded in this stub, whereas Android keeps it so that the fragment can
        /// later be found by that tag.
        /// </summary>
        public FragmentTransaction Add(Fragment fragment, string tag) { Ops.Add((true, 0, fragment)); return this; }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { Ops.Add((true, containerViewId, fragment)); return this; }
        public FragmentTransaction Remove(Fragment fragment) { Ops.Add((false, fragment.Id, fragment)); return this; }
        public FragmentTransaction AddToBackStack(string name) { ToBackStack = true; Name = name; return this; }
        /// <summary>
        /// Commit here never checks the activity's state, whereas Android throws
        /// IllegalStateException for a commit made after the activity saved its instance state.
        /// </summary>
        public int Commit() { Manager.Enqueue(() => Manager.Execute(this)); return ToBackStack ? Manager.BackStackEntryCount : -1; }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly Activity _activity;
        internal readonly List<Fragment> Added = new List<Fragment>();
        private readonly List<Fragment> _leaving = new List<Fragment>();
        private readonly List<FragmentTransaction> _stack = new List<FragmentTransaction>();
        private readonly List<Action> _pending = new List<Action>();
        private bool _syncing;

        internal FragmentManager(Activity activity) { _activity = activity; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        internal int BackStackEntryCount => _stack.Count;
        public void PopBackStack() => Enqueue(() => Pop(null));
        public void PopBackStack(string name, PopBackStackFlags flags) => Enqueue(() => Pop(name));

        public bool PopBackStackImmediate()
        {
            Sync();
            bool popped = Pop(null);
            Sync();
            return popped;
        }

        internal void Enqueue(Action action)
        {
            lock (_pending) _pending.Add(action);
            Phone.Post(Sync);
        }

        internal void Execute(FragmentTransaction t)
        {
            foreach (var op in t.Ops)
            {
                var f = op.fragment;
                if (!op.add) { Added.Remove(f); _leaving.Add(f); continue; }
                f.Id = op.container;
                f.Manager = this;
                foreach (var g in Added.Where(g => op.container != 0 && g.Id == op.container && g.Shown).ToList())
                {
                    if (t.ToBackStack) { g.Shown = false; t.Hidden.Add(g); }
                    else { Added.Remove(g); _leaving.Add(g); }
                }
                f.Shown = true;
                Added.Add(f);
            }
            if (t.ToBackStack) _stack.Add(t);
        }

        // Pops the top transaction, or (with a name) every transaction above the last one of that name.
        private bool Pop(string name)
        {
            int index = _stack.Count - 1;
            if (name != null)
            {
                index = _stack.FindLastIndex(t => t.Name == name);
                if (index >= 0) index++;
            }
            if (index < 0 || index >= _stack.Count) return false;
            for (int i = _stack.Count - 1; i >= index; i--)
            {
                var t = _stack[i];
                _stack.RemoveAt(i);
                foreach (var op in Enumerable.Reverse(t.Ops)) { Added.Remove(op.fragment); _leaving.Add(op.fragment); }
                foreach (var g in t.Hidden) g.Shown = true;
            }
            return true;
        }

        // Runs pending transactions, then brings every fragment to the state its activity and its container allow.
        internal void Sync()
        {
            if (_syncing) return;
            _syncing = true;
            try
            {
                while (true)
                {
                    Action next = null;
                    lock (_pending) if (_pending.Count > 0) { next = _pending[0]; _pending.RemoveAt(0); }
                    if (next != null) { next(); continue; }
                    int target = _activity.State <= 0 ? 0 : _activity.State + 1;
                    foreach (var f in _leaving.ToList()) { _leaving.Remove(f); f.MoveTo(_activity, 0); }
                    foreach (var f in Added.ToList()) f.MoveTo(_activity, f.Shown ? target : Math.Min(target, 1));
                    lock (_pending) if (_pending.Count == 0 && _leaving.Count == 0) break;
                }
            }
            finally { _syncing = false; }
        }
    }

    public class Fragment : Java.Lang.Object
    {
        // 0 none, 1 created, 2 view created, 3 started, 4 resumed
        internal int State;
        internal bool Shown = true;
        internal FragmentManager Manager;

        public Activity Activity { get; private set; }
        public FragmentManager FragmentManager => Manager;
        public int Id { get; internal set; }
        public View View { get; private set; }

        public virtual void OnAttach(Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDetach() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        public void RequestPermissions(string[] permissions, int requestCode) =>
            Phone.RequestPermissions(permissions, (p, g) => OnRequestPermissionsResult(requestCode, p, g));

        internal virtual void CreateView(Activity activity)
        {
            var container = Id == 0 ? null : activity.FindViewById(Id) as ViewGroup;
            if (Id != 0 && container == null)
                throw new Java.Lang.Exception($"No view found for id 0x{Id:x} ({Phone.ResName("Id", Id)}) for fragment {GetType().Name}");
            View = OnCreateView(activity.LayoutInflater, container, null);
            if (View != null) container?.AddView(View);
        }

        internal virtual void Started(bool started) { }

        internal virtual void DestroyView()
        {
            OnDestroyView();
            (View?.Parent as ViewGroup)?.RemoveView(View);
            View = null;
        }

        internal void MoveTo(Activity activity, int target)
        {
            while (State < target)
            {
                switch (State)
                {
                    case 0: Activity = activity; OnAttach(activity); OnCreate(null); break;
                    case 1: CreateView(activity); break;
                    case 2: OnStart(); Started(true); break;
                    default: OnResume(); break;
                }
                State++;
            }
            while (State > target)
            {
                switch (State)
                {
                    case 4: OnPause(); break;
                    case 3: OnStop(); Started(false); break;
                    case 2: DestroyView(); break;
                    default: OnDetach(); Activity = null; break;
                }
                State--;
            }
        }
    }

    public class DialogFragment : Fragment
    {
        private bool _dismissed, _viewDestroyed;
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        public virtual void OnDismiss(IDialogInterface dialog) { if (!_viewDestroyed) Dismiss(); }

        public void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public void Dismiss()
        {
            if (_dismissed) return;
            _dismissed = true;
            Dialog?.Dismiss();
            Manager?.BeginTransaction().Remove(this).Commit();
        }

        internal override void CreateView(Activity activity)
        {
            base.CreateView(activity);
            _viewDestroyed = false;
            Dialog = OnCreateDialog(null);
            Dialog.DismissEvent += (sender, e) => OnDismiss(Dialog);
        }

        internal override void Started(bool started) { if (started) Dialog?.Show(); else Dialog?.Hide(); }

        internal override void DestroyView()
        {
            _viewDestroyed = true;
            Dialog?.Dismiss();
            Dialog = null;
            base.DestroyView();
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal readonly Activity Owner;
        internal bool IsCancelable = true;

        public Dialog(Context context)
        {
            if (!Looper.MainLooper.IsCurrentThread) throw new Java.Lang.Exception("Can't create handler inside thread that has not called Looper.prepare()");
            Owner = context as Activity ?? Phone.Top;
        }

        public bool IsShowing { get; private set; }
        public event EventHandler DismissEvent;

        public void SetCancelable(bool flag) => IsCancelable = flag;

        public virtual void Show()
        {
            // A dialog whose activity is destroyed is silently left unshown here, where Android
            // throws a WindowManager.BadTokenException.
            if (Owner == null || Owner.State < 0) return;
            if (!Owner.Dialogs.Contains(this)) Owner.Dialogs.Add(this);
            IsShowing = true;
        }

        public void Hide() => IsShowing = false;

        public void Dismiss()
        {
            IsShowing = false;
            if (Owner == null || !Owner.Dialogs.Remove(this)) return;
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        internal virtual string Text => "";
        internal virtual IEnumerable<string> ButtonNames => Enumerable.Empty<string>();
        internal virtual bool Press(DialogButtonType which) => false;
    }

    public class AlertDialog : Dialog
    {
        internal string Message;
        internal readonly SortedDictionary<DialogButtonType, (string text, EventHandler<DialogClickEventArgs> handler)> Buttons =
            new SortedDictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();

        protected AlertDialog(Context context) : base(context) { }

        internal override string Text => Message ?? "";
        internal override IEnumerable<string> ButtonNames => Buttons.Values.Reverse().Select(b => b.text);

        internal override bool Press(DialogButtonType which)
        {
            if (!Buttons.TryGetValue(which, out var b)) return false;
            b.handler?.Invoke(this, new DialogClickEventArgs());
            Dismiss();
            return true;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog _dialog;
            public Builder(Context context) { _dialog = new AlertDialog(context); }
            public Builder SetMessage(string message) { _dialog.Message = message; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, text, handler);
            /// <summary>
            /// Create hands back the same dialog on every call, whereas Android builds a new
            /// AlertDialog each time.
            /// </summary>
            public AlertDialog Create() => _dialog;

            private Builder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _dialog.Buttons[which] = (text, handler);
                return this;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        internal override string Text => "progress";
    }

    public enum NotificationImportance { Default = 3 }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
        public string Id { get; }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title, Text, ChannelId;
        internal bool AutoCancel;
        internal PendingIntent ContentIntent;

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _n = new Notification();
            public Builder(Context context, string channelId) { _n.ChannelId = channelId; }
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            /// <summary>
            /// The icon is dropped in this stub, and a notification without one still posts;
            /// Android rejects a notification that has no valid small icon.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Notification Build() => _n;
        }
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        internal readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();
        internal readonly List<(int id, Notification n)> Shown = new List<(int, Notification)>();
        internal NotificationManager() { }

        public void CreateNotificationChannel(NotificationChannel channel) { lock (Shown) Channels[channel.Id] = channel; }

        public void Notify(int id, Notification notification)
        {
            lock (Shown)
            {
                if (notification.ChannelId == null || !Channels.ContainsKey(notification.ChannelId))
                {
                    Android.Util.Log.Error("NotificationService", $"No Channel found for notification {id}, channel {notification.ChannelId}");
                    return;
                }
                Shown.RemoveAll(s => s.id == id);
                Shown.Add((id, notification));
            }
            Phone.Print($"notification posted: {notification.Title}: {notification.Text}");
        }
    }

    [Flags]
    public enum PendingIntentFlags { Immutable = 0x4000000, UpdateCurrent = 0x8000000 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private static readonly Dictionary<string, PendingIntent> All = new Dictionary<string, PendingIntent>();
        private readonly bool _activity;
        internal Intent Intent;

        private PendingIntent(bool activity, Intent intent) { _activity = activity; Intent = intent; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(true, requestCode, intent);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(false, requestCode, intent);

        // Equal requests (kind, request code, intent without extras) give the same PendingIntent, as on Android;
        // the app always asks for FLAG_UPDATE_CURRENT, so the existing one takes the new intent's extras.
        private static PendingIntent Get(bool activity, int requestCode, Intent intent)
        {
            var key = $"{activity}|{requestCode}|{intent.Key}";
            lock (All)
            {
                if (All.TryGetValue(key, out var existing))
                {
                    existing.Intent = new Intent(intent);
                    return existing;
                }
                return All[key] = new PendingIntent(activity, new Intent(intent));
            }
        }

        // Starts the activity or delivers the broadcast, with the fill-in intent's extras added.
        internal void Send(Intent fillIn = null)
        {
            var intent = new Intent(Intent);
            if (fillIn != null) foreach (var kv in fillIn.Extras.Values) intent.Extras.Values[kv.Key] = kv.Value;
            if (_activity) Phone.StartActivity(intent, null, -1);
            else Phone.Broadcast(intent);
        }
    }
}

namespace Android.App.Job
{
    public sealed class JobParameters : Java.Lang.Object
    {
        internal JobParameters() { }
    }

    public abstract class JobService : Service
    {
        public abstract bool OnStartJob(JobParameters @params);
        public abstract bool OnStopJob(JobParameters @params);
    }

    public sealed class JobInfo : Java.Lang.Object
    {
        public ComponentName Service { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly JobInfo _job = new JobInfo();
            /// <summary>
            /// The job id is ignored here, so two jobs scheduled with one id both run, whereas
            /// Android replaces a pending job that has the same id.
            /// </summary>
            public Builder(int jobId, ComponentName jobService) { _job.Service = jobService; }
            /// <summary>
            /// Build here accepts a job with no constraints, which Android refuses with an
            /// IllegalArgumentException.
            /// </summary>
            public JobInfo Build() => _job;
        }
    }

    // Runs a scheduled job once, on the UI thread, when it is scheduled.
    public sealed class JobScheduler : Java.Lang.Object
    {
        public const int ResultFailure = 0, ResultSuccess = 1;
        internal JobScheduler() { }

        public int Schedule(JobInfo job)
        {
            var type = Phone.FindType(job.Service.ClassName);
            if (type == null || !typeof(JobService).IsAssignableFrom(type)) return ResultFailure;
            // What OnStartJob returns is dropped and OnStopJob is never called, so a job that asks
            // to keep running is not tracked as Android tracks it.
            Phone.Post(() => ((JobService)Activator.CreateInstance(type)).OnStartJob(new JobParameters()));
            return ResultSuccess;
        }
    }
}
