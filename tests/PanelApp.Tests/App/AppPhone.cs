// Test fixture: the app started on the Android stand-in host (one phone per process, so one for all app tests),
// talking to the panel-server stand-in on a free loopback port.
using System;
using System.IO;
using System.Linq;
using Android.Content;
using CoreLibrary.App;
using CoreLibrary.Data;
using CoreLibrary.Sychronization;
using PanelApp.Tests.Server;
using PanelServerStandIn;
using StandIn;
using Xunit;

namespace PanelApp.Tests.App
{
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppPhone>
    {
    }

    public sealed class AppPhone : IDisposable
    {
        public const string PanelId = "p0000000000";

        public StandInServer Server { get; }
        public PhoneHost Host { get; }
        /// <summary>What `show` printed right after the start.</summary>
        public string FirstScreen { get; }
        public string Site => "https://localhost:" + Server.Port;
        public string PortalUrl => Site + "/communities/default.aspx?p=" + PanelId;

        public AppPhone()
        {
            Core.CorePlatform.Stop();
            Server = StandInServer.Start(Path.Combine(AppContext.BaseDirectory, "panel-data.json"), 0,
                                         Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N") + ".pem"));
            Host = PhoneHost.Start();
            FirstScreen = Host.Execute("show");
            PanelMobile.Instance.Provide<IHttpClientProvider>(new StandInHttpClientProvider(Server));
        }

        public void Dispose()
        {
            Phone.Run(() => Phone.Top?.Finish());
            Do("wait 0.1");
            Core.CorePlatform.Stop();
            Server.Dispose();
        }

        public string Do(params string[] commands) => string.Join("\n", commands.Select(Host.Execute));

        /// <summary>Shows the screen until it holds the text, letting background work and UI posts run.</summary>
        public string ShowUntil(string text, int seconds = 15)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            string screen;
            while (!(screen = Host.Execute("show")).Contains(text) && DateTime.Now < end)
            {
                Host.Execute("wait 0.2");
            }
            Assert.Contains(text, screen);
            return screen;
        }

        /// <summary>Runs the action with the phone's own network, on which only the stand-in's certificate is unknown.</summary>
        public void WithoutStandInNetwork(Action action)
        {
            PanelMobile.Instance.Provide<IHttpClientProvider>(new DefaultHttpClientProvider());
            try
            {
                action();
            }
            finally
            {
                PanelMobile.Instance.Provide<IHttpClientProvider>(new StandInHttpClientProvider(Server));
            }
        }

        public int Served(string path) => Server.Served.ToList().Count(s => s.Contains(path));

        /// <summary>Closes the activity shown, then starts the given one, as a launch from the home screen would, until the expected one shows.</summary>
        public string Open(Type activity, Type expected = null)
        {
            Do("open");
            // The alert batch shows a queued alert within a second: dismiss alerts until none comes for longer.
            while (Host.Execute("show").Contains("dialog:") || Do("wait 1.2", "show").Contains("dialog:"))
            {
                Do("dialog ok");
            }
            Phone.Run(() => Phone.Top?.Finish());
            Do("wait 0.1");
            Phone.Run(() => Phone.App.StartActivity(new Intent(Phone.App, activity)));
            return ShowUntil("activity: " + (expected ?? activity).FullName);
        }

        /// <summary>The console of a device activated against the stand-in, as after Next on the portal selection.</summary>
        public string OpenConsole()
        {
            PanelMobile.Instance.GetService<PanelServerManager>().SetPanelPortal(Site, PanelId, "");
            new AppPrefDataManager().SetPref("appprefkeys_deploymenturl", Site);
            Open(typeof(com.lormenia.panelapp.activities.ConsoleActivity));
            return ShowUntil("web web_view: " + PortalUrl);
        }
    }
}
