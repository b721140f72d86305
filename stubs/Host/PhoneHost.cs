// Stand-in for an Android phone (the host program, not part of the app): installs the app from its output folder,
// starts it through its manifest, and takes the user's commands one a line, printing what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace StandIn
{
    public sealed class PhoneHost
    {
        private sealed class HostError : Exception { public HostError(string message) : base(message) { } }

        private static PhoneHost _instance;
        private readonly List<string> _lines = new List<string>();
        private readonly TextWriter _echo;

        private PhoneHost(TextWriter echo) { _echo = echo; }

        public bool Quit { get; private set; }

        /// <summary>Boots the phone once per process: the app beside this program, its data in dataDir (default: a new folder).</summary>
        public static PhoneHost Start(string dataDir = null, TextWriter echo = null)
        {
            if (_instance != null) return _instance;
            var host = new PhoneHost(echo);
            Phone.Output = host.Add;
            Phone.Boot(dataDir);
            return _instance = host;
        }

        public static int Main(string[] args)
        {
            string Arg(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            var host = Start(Arg("--data"), Console.Out);
            string line;
            while (!host.Quit && (line = Console.ReadLine()) != null) host.Execute(line);
            return 0;
        }

        private void Add(string line)
        {
            lock (_lines) _lines.Add(line);
            _echo?.WriteLine(line);
        }

        /// <summary>Runs one command; returns the lines printed since the previous command.</summary>
        public string Execute(string command)
        {
            var words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try { if (words.Length > 0) Do(words[0], words.Skip(1).ToArray(), command.Trim()); }
            catch (HostError e) { Add("error: " + e.Message); }
            catch (Exception e)
            {
                Add($"error: {e.GetType().Name}: {e.Message}");
                Console.Error.WriteLine(e);
            }
            Phone.Idle();
            lock (_lines)
            {
                var text = string.Join(Environment.NewLine, _lines);
                _lines.Clear();
                return text;
            }
        }

        private void Do(string verb, string[] a, string line)
        {
            switch (verb)
            {
                case "show": Phone.Run(Show); break;
                case "tap": Phone.Run(() => Tap(a[0], a.Length > 1 ? int.Parse(a[1]) : -1)); break;
                case "type": Phone.Run(() => Type(a[0], line.Substring(line.IndexOf(a[0], 5) + a[0].Length).Trim())); break;
                case "back": Phone.Run(Back); break;
                case "dialog": Phone.Run(() => PressDialog(a[0] == "ok")); break;
                case "web": Phone.Run(() => Add(Web().Navigate(a[0]) ? "web: loaded " + a[0] : "web: taken by the app: " + a[0])); break;
                case "scroll": Phone.Run(() => Web().ScrollBy(0, a[0] == "down" ? 200 : -200)); break;
                case "pick": Pick(a.Length > 0 ? Path.GetFullPath(a[0]) : null); break;
                case "net": Phone.SetNetwork(a[0] == "wifi" ? Android.Net.TransportType.Wifi : a[0] == "cell" ? Android.Net.TransportType.Cellular : (Android.Net.TransportType?)null); break;
                case "bluetooth": Phone.Run(() => Phone.SetBluetooth(a[0] == "on")); break;
                case "geo": Phone.Run(() => Phone.SetLocation(double.Parse(a[0], CultureInfo.InvariantCulture), double.Parse(a[1], CultureInfo.InvariantCulture))); break;
                case "beacon": Phone.Run(() => Phone.SetBeacon(a[0], int.Parse(a[1]), int.Parse(a[2]), a[3] == "on")); break;
                case "home": Phone.Run(() => Phone.SetForeground(false)); break;
                case "open": Phone.Run(() => Phone.SetForeground(true)); break;
                case "notification": if (!Phone.TapNotification(int.Parse(a[0]))) Add("error: no notification " + a[0]); break;
                case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(a[0], CultureInfo.InvariantCulture))); break;
                case "quit": Quit = true; break;
                default: Add("error: unknown command " + verb); break;
            }
        }

        // ---- the screen ----

        private static Activity Front => Phone.Front ?? throw new HostError("the app is not in front");

        private static Dialog TopDialog => Phone.Front?.Dialogs.LastOrDefault(d => d.IsShowing);

        private static IEnumerable<View> Visible(View v)
        {
            if (v == null || v.Visibility != ViewStates.Visible) yield break;
            yield return v;
            if (v is ViewGroup g && !(v is ListView))
                foreach (var c in g.Children.ToList()) foreach (var d in Visible(c)) yield return d;
        }

        private static string Name(View v) => v.Id == 0 ? "-" : Phone.ResName("Id", v.Id) ?? v.Id.ToString();

        private static string Describe(View v)
        {
            var text = v is TextView t && t.Text.Length > 0 ? $" \"{t.Text}\"" : "";
            return $"{v.GetType().Name} {Name(v)}{text} {(v.Enabled ? "enabled" : "disabled")}";
        }

        private void Show()
        {
            foreach (var p in Phone.Pending) Add($"pending: request {p.requestCode}");
            var top = Phone.Front;
            Add(top == null ? "activity: none (home screen)" : "activity: " + top.GetType().FullName);
            foreach (var v in Visible(top?.ContentView))
            {
                if (v is WebView w) Add($"web {Name(v)}: {w.Url ?? "(blank)"}");
                else if (v is ListView list)
                {
                    Add($"list {Name(v)}: {list.Children.Count} items");
                    for (int i = 0; i < list.Children.Count; i++)
                        Add($"  item {i}{(list.Children[i].BackgroundName == null ? "" : $" [{list.Children[i].BackgroundName}]")}: "
                            + string.Join(" | ", Visible(list.Children[i]).OfType<TextView>().Select(t => t.Text).Where(s => s.Length > 0)));
                }
                else if (v.Id != 0 || (v is TextView t && t.Text.Length > 0)) Add(Describe(v));
            }
            foreach (var d in top?.Dialogs.Where(d => d.IsShowing) ?? Enumerable.Empty<Dialog>())
                Add($"dialog: {d.Text}" + string.Concat(d.ButtonNames.Select(b => $" [{b}]")));
            var shown = Phone.ShownNotifications;
            for (int i = 0; i < shown.Count; i++) Add($"notification {i + 1}: {shown[i].title}: {shown[i].text}");
        }

        private static View Find(string id)
        {
            var top = Front;
            if (TopDialog != null) throw new HostError("a dialog is open");
            int resId = Phone.ResId("Id", id);
            return Visible(top.ContentView).FirstOrDefault(v => v.Id == resId) ?? throw new HostError("no visible view " + id);
        }

        private void Tap(string id, int item)
        {
            var view = Find(id);
            if (item >= 0)
            {
                if (!(view is ListView list) || !list.ClickItem(item)) Add($"error: {id} has no item {item} to tap");
                return;
            }
            for (var v = view; v != null; v = v.Parent)
            {
                if (!v.Enabled) { Add($"error: {id} is disabled"); return; }
                if (v.PerformClick()) return;
            }
            Add($"tap {id}: nothing happens");
        }

        private void Type(string id, string text)
        {
            if (!(Find(id) is EditText field)) { Add($"error: {id} is not a text field"); return; }
            if (!field.Enabled) { Add($"error: {id} is disabled"); return; }
            field.Text = text;
        }

        private void Back()
        {
            if (Phone.AnswerPending(Result.Canceled, null)) return;
            var dialog = TopDialog;
            if (dialog != null) { if (dialog.IsCancelable) dialog.Dismiss(); return; }
            Front.OnBackPressed();
        }

        private void PressDialog(bool ok)
        {
            var dialog = TopDialog ?? throw new HostError("no dialog");
            if (dialog.Press(ok ? Android.Content.DialogButtonType.Positive : Android.Content.DialogButtonType.Negative)) return;
            if (!ok && dialog.IsCancelable) dialog.Dismiss();
            else Add($"error: the dialog has no {(ok ? "OK" : "cancel")} button");
        }

        private static WebView Web() =>
            Visible(Front.ContentView).OfType<WebView>().FirstOrDefault()
            ?? throw new HostError("no visible web view");

        // The page's file field opens the chooser (unless one is pending); the file picked, if one is given, answers it.
        private void Pick(string path)
        {
            if (Phone.Pending.Count == 0)
            {
                bool opened = false;
                Phone.Run(() =>
                {
                    var web = Web();
                    opened = web.WebChromeClient != null && web.WebChromeClient.OnShowFileChooser(web, new FileInputCallback(), new FileInputParams());
                });
                if (!opened) { Add("error: the page's file chooser is not handled"); return; }
                Phone.Idle();
                if (Phone.Pending.Count == 0) return;
            }
            if (path != null) Phone.Run(() => Phone.AnswerPending(Result.Ok, new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(path)))));
        }
    }
}
