using System;
using System.IO;
using System.Linq;
using System.Threading;
using com.lormenia.panelapp;
using com.lormenia.panelapp.activities;
using CoreLibrary;
using CoreLibrary.App;
using CoreLibrary.App.Configs;
using CoreLibrary.App.Logging;
using CoreLibrary.Data;
using CoreLibrary.Sychronization;
using Xunit;

namespace PanelApp.Tests.App
{
    /// <summary>
    /// The "App" collection makes xUnit run these tests one at a time against the single AppPhone
    /// built for AppCollection.
    /// </summary>
    [Collection("App")]
    public class AppJobsTests
    {
        /// <summary>
        /// {0} takes comma-separated quoted values. Because the text starts with "web", Do makes
        /// the web view load this bridge URL. Four values log the panelist in; the test at 216
        /// sends only two.
        /// </summary>
        private const string Bridge = "web lormeniamobilebridge://updateLoginStatus?data=[{0}]&return=false&_='v'";
        private readonly AppPhone _phone;

        /// <summary>
        /// xUnit injects the collection fixture, which already started the app and the server.
        /// </summary>
        public AppJobsTests(AppPhone phone)
        {
            _phone = phone;
        }

        [Fact]
        public void StartInitializesTheCoreWithAndroidServicesAndShowsTheVersion()
        {
            // FirstScreen was captured just after start, before any test opened an activity, so it
            // still shows the launch screen.
            Assert.Contains("activity: com.lormenia.panelapp.activities.InitActivity", _phone.FirstScreen);
            Assert.Contains("TextView tvVersion \"v1.0\"", _phone.FirstScreen);
            Assert.IsType<AndroidDeviceManager>(PanelMobile.Instance.GetService<IDeviceManager>());
            Assert.IsType<AndroidNotificationManager>(PanelMobile.Instance.GetService<INotificationManager>());
            Assert.True(PanelMobile.Instance.GetService<ISyncTaskService>().IsRunning());
            var jobs = new ScheduledJobDataManager();
            foreach (var id in new[] { ScheduledJobId.UploadEventLogs, ScheduledJobId.DownloadLocations,
                                       ScheduledJobId.CleanUpLocationTriggerScriptHistoryCleanUp })
            {
                // A next run time no earlier than one minute ago counts as proof that start
                // registered and ran the job.
                Assert.True(jobs.GetJobInfo(id).NextRunTime > DateTime.Now.AddMinutes(-1), id + " registered and run");
            }

            _phone.Open(typeof(InitActivity));
            Assert.False(AndroidActivityLifeCycleManager.IsApplicationInBackground());
            // "home" puts the app in the background and "open" brings it back, and the lifecycle
            // manager must follow each step.
            _phone.Do("home");
            Assert.True(AndroidActivityLifeCycleManager.IsApplicationInBackground());
            _phone.Do("open");
            Assert.False(AndroidActivityLifeCycleManager.IsApplicationInBackground());
        }

        [Fact]
        public void DemoActivatesAgainstTheDemoSiteAndOpensTheConsole()
        {
            // Open closes the top activity and dismisses queued dialogs, so each test starts from
            // the init screen whatever ran before.
            _phone.Open(typeof(InitActivity));
            _phone.Do("tap btn_site_demo");

            _phone.ShowUntil("web web_view: https://rest.demo.example/communities/default.aspx?p=p0000000000");
            // Served entries look like "METHOD host/path -> status".
            Assert.Contains(_phone.Server.Served, s => s.StartsWith("GET rest.demo.example/api/panelmobile/v1/activation -> 200"));
        }

        [Fact]
        public void YourPanelSelectsACustomSiteAndActivates()
        {
            _phone.Open(typeof(InitActivity));
            // Back from the site screen must return to the choice that holds the demo button.
            Assert.Contains("btn_site_demo", _phone.Do("tap btn_site_your", "tap btn_back", "show"));
            _phone.Do("tap btn_site_your", "tap btn_select_site", "tap lv_site_list 0");
            // Picking listed site 0 (UK) fills txt_site with its URL and disables the field.
            var screen = _phone.ShowUntil("TextView label_site \"Site - UK\"");
            Assert.Contains("EditText txt_site \"https://uk.panelserver.example\" disabled", screen);

            screen = _phone.Do("tap btn_select_site", "show");
            // Seven items, indices 0 to 6, with Custom last and the chosen site marked Selected.
            Assert.Contains("list lv_site_list: 7 items", screen);
            Assert.Contains("item 0: UK | Selected", screen);
            Assert.Contains("item 6: Custom", screen);
            _phone.Do("tap lv_site_list 6");
            Assert.Contains("EditText txt_site", _phone.ShowUntil("TextView label_site \"Site - Custom\""));
            _phone.Do("type txt_site localhost:" + _phone.Server.Port, "type txt_panel_id " + AppPhone.PanelId, "tap btn_next");

            _phone.ShowUntil("web web_view: " + _phone.PortalUrl);
            Assert.Equal(_phone.Site, new AppPrefDataManager().GetPref("appprefkeys_customserverurl").Value);
        }

        [Fact]
        public void YourPanelGivesAlertsForAnEmptySiteABadPanelIdAndASiteThatDoesNotAnswer()
        {
            _phone.Open(typeof(InitActivity));
            // "type txt_site " with nothing after it leaves the site empty.
            _phone.Do("tap btn_site_your", "tap btn_select_site", "tap lv_site_list 6", "type txt_site ",
                      "type txt_panel_id " + AppPhone.PanelId, "tap btn_next");
            _phone.ShowUntil("dialog: Site cannot be empty [OK]");

            _phone.Do("dialog ok", "type txt_site " + _phone.Site, "type txt_panel_id x123", "tap btn_next");
            _phone.ShowUntil("dialog: Invalid Panel ID [OK]");

            // On the default client, port 1 on localhost gets no answer, so activation fails and
            // the app stays on InitActivity.
            _phone.WithoutStandInNetwork(() =>
            {
                _phone.Do("dialog ok", "type txt_site https://localhost:1", "type txt_panel_id " + AppPhone.PanelId, "tap btn_next");
                var screen = _phone.ShowUntil("dialog: Unable to reach the Site provided. [OK]");
                Assert.Contains("activity: com.lormenia.panelapp.activities.InitActivity", screen);
            });
            _phone.Do("dialog ok");
        }

        [Fact]
        public void ConsoleShowsThePortalAndTheBarHidesWhileScrollingDown()
        {
            var screen = _phone.OpenConsole();
            Assert.Contains("RelativeLayout navMenu_bt_settings", screen);

            // Scrolling down hides llayNavMenu and scrolling up shows it again.
            Assert.DoesNotContain("llayNavMenu", _phone.Do("scroll down", "show"));
            Assert.Contains("llayNavMenu", _phone.Do("scroll up", "show"));
        }

        [Fact]
        public void LauncherActivatesAtOnceForABrandWithoutServerSelectionAndOffersTryAgain()
        {
            // The brand config is shared, so these changes reach later tests unless the finally
            // block undoes them.
            var brand = ConfigService.Brand;
            // With server selection hidden, launch activates straight away using the brand's URL,
            // panel id and portal code.
            brand.VisibilityServerInit = false;
            brand.ServerPanelId = AppPhone.PanelId;
            brand.ServerPortalCode = "pc7";
            brand.ServerUrl = "https://localhost:1";
            try
            {
                // Setting isconnectedonce to false makes the launch activate instead of reusing an
                // earlier activation.
                new AppPrefDataManager().SetPref("appprefkeys_isconnectedonce", bool.FalseString);
                _phone.WithoutStandInNetwork(() =>
                {
                    _phone.Open(typeof(InitActivity), typeof(ConsoleActivity));
                    // The unreachable brand URL must end with the error text and a retry button,
                    // and no web view.
                    var failed = _phone.ShowUntil("Button btn_activate_try_again \"Try Again?\"");
                    Assert.Contains("TextView txt_error_message \"Unable to reach the Site provided.\"", failed);
                    Assert.DoesNotContain("web web_view", failed);
                });

                // Try Again reads the brand URL again, so pointing it at the demo host makes the
                // retry succeed.
                brand.ServerUrl = "https://rest.demo.example";
                _phone.Do("tap btn_activate_try_again");
                // The brand's portal code is appended to the portal URL as pc=pc7.
                const string portal = "web web_view: https://rest.demo.example/communities/default.aspx?p=p0000000000&pc=pc7";
                Assert.DoesNotContain("btn_activate_try_again", _phone.ShowUntil(portal));

                var activations = _phone.Served("/activation");
                _phone.Open(typeof(InitActivity), typeof(ConsoleActivity));
                _phone.ShowUntil(portal);
                // A second launch after a successful activation must not request /activation
                // again, so the count stays the same.
                Assert.Equal(activations, _phone.Served("/activation"));
            }
            finally
            {
                // Restores only visibility and the portal code.
                brand.VisibilityServerInit = true;
                brand.ServerPortalCode = null;
            }
        }

        [Fact]
        public void NavigationBarGoesHomeOpensSettingsGoesBackAndChangesSite()
        {
            _phone.OpenConsole();
            // Moves the web view off the portal page so that Home has something to navigate back
            // from.
            _phone.Do("web " + _phone.Site + "/other");
            Assert.Contains("web web_view: " + _phone.PortalUrl, _phone.Do("tap navMenu_bt_home", "show"));

            var screen = _phone.Do("tap navMenu_bt_settings", "show");
            Assert.Contains("TextView settings_device_log \"Device Log\"", screen);
            Assert.Contains("navMenu_bt_back", screen);
            // In settings the bar shows Back in place of Home, and Back restores the portal and
            // Home.
            Assert.DoesNotContain("navMenu_bt_home", screen);

            screen = _phone.Do("tap navMenu_bt_back", "show");
            Assert.Contains("web web_view: " + _phone.PortalUrl, screen);
            Assert.DoesNotContain("navMenu_bt_back", screen);

            // The site button leaves the console and returns to site selection.
            _phone.Do("tap navMenu_bt_site");
            _phone.ShowUntil("activity: com.lormenia.panelapp.activities.InitActivity");
        }

        [Fact]
        public void DeviceLogListsNewestFirstWithBackgroundsAndSendsTheLogs()
        {
            _phone.OpenConsole();
            EventLogger.AppInfo("older info");
            // The 20 ms pause gives the two entries different times, so newest-first ordering is
            // deterministic.
            System.Threading.Thread.Sleep(20);
            EventLogger.AppError("newer error", new InvalidOperationException());

            var screen = _phone.Do("tap navMenu_bt_settings", "tap settings_device_log", "show");
            // List items are printed as lines that start with two spaces and "item".
            var items = screen.Split('\n').Where(l => l.StartsWith("  item")).ToList();
            var error = items.FindIndex(l => l.Contains("newer error"));
            var info = items.FindIndex(l => l.Contains("older info"));
            Assert.True(error >= 0 && error < info, screen);
            Assert.Contains("[log_error_background]", items[error]);
            Assert.Contains("[log_message_background]", items[info]);
            // The line must hold a bracketed two-part timestamp, then " | ", then the message.
            Assert.Matches(@"\[\S+ \S+\] \| newer error", items[error]);

            _phone.Do("tap navMenu_bt_send");
            _phone.ShowUntil("settings_device_log");
            // Sending must deliver the entry to the server, and it must then leave the local
            // displayable list.
            Assert.True(SpinWait.SpinUntil(() => _phone.Server.Data.EventLogs.ToList()
                .Any(l => l.EventLogs.Any(e => e.Message == "newer error")), 10000));
            Assert.True(SpinWait.SpinUntil(() => !new EventLogDataManager().GetDisplayableEventLogs().Any(l => l.Message == "newer error"), 10000));
        }

        [Fact]
        public void PortalBridgeLogsInAndTheFileChooserAnswersThePage()
        {
            _phone.OpenConsole();
            // Counts /device requests before login so that a new registration can be detected.
            var devices = _phone.Served("/device");
            var output = _phone.Do(string.Format(Bridge, "\"loggedin\",\"1001\",\"demo\",\"demo-ticket-1001\""));

            // The app takes the bridge URL itself instead of loading it as a page.
            Assert.Contains("web: taken by the app", output);
            var panelists = PanelMobile.Instance.GetService<PanelistManager>();
            Assert.Equal(LoginStatus.LoggedIn, panelists.GetLoginStatus());
            Assert.Equal("demo-ticket-1001", panelists.GetAuthenticationTicket());
            // Login must trigger a successful /device registration and a panelist info request.
            Assert.True(SpinWait.SpinUntil(() => _phone.Served("/device -> 200") > devices && _phone.Served("/panelistinfo/") > 0, 10000));

            devices = _phone.Served("/device -> 200");
            // Going to background and back must register the device again.
            _phone.Do("home", "open");
            Assert.True(SpinWait.SpinUntil(() => _phone.Served("/device -> 200") > devices, 10000), "registered again on resume");

            var file = Path.GetTempFileName();
            Assert.Contains("web file input: file://" + file, _phone.Do("pick " + file));
            // Picking with no file leaves the chooser pending as request 100, and Back cancels it
            // so the page receives no file.
            Assert.Contains("pending: request 100", _phone.Do("pick"));
            Assert.Contains("web file input: none", _phone.Do("back"));
        }

        [Fact]
        public void BridgeCallWithAMissingParameterIsLoggedAndChangesNothing()
        {
            _phone.OpenConsole();
            var panelists = PanelMobile.Instance.GetService<PanelistManager>();
            // Resets to logged out first, so an earlier successful login cannot hide a rejected
            // call.
            panelists.UpdateLoginStatus("loggedout", 0, "", "");

            // Sends only two of the four values.
            _phone.Do(string.Format(Bridge, "\"loggedin\",\"1001\""));

            Assert.Equal(LoginStatus.LoggedOut, panelists.GetLoginStatus());
            Assert.Contains(new EventLogDataManager().GetDisplayableEventLogs(), l => l.Message == "Failed to process script");
        }

        [Fact]
        public void DeviceFactsComeFromThePhone()
        {
            var device = PanelMobile.Instance.GetService<IDeviceManager>();
            Assert.False(string.IsNullOrEmpty(device.DeviceId));
            // The device id must match the one saved under the devprefkeys_deviceId_2 preference.
            Assert.Equal(device.DeviceId, new DevicePrefDataManager().GetPref("devprefkeys_deviceId_2").Value);
            Assert.Equal(Android.OS.Build.VERSION.Release, device.OS);
            Assert.Equal(Android.OS.Build.Model, device.Model);
            Assert.Equal("1.0", device.AppVersion);
            Assert.False(string.IsNullOrEmpty(device.LanguageCode));
            Assert.True(device.IsGpsEnabled);
            Assert.Null(device.SaveAdvertisingId());

            // The host starts on Wi-Fi, and "net cell" reports GPRS. Network changes arrive
            // asynchronously, so each one is awaited.
            Assert.Equal(ConnectionType.Wifi, device.ConnectionStatus.ConnectionType);
            _phone.Do("net cell");
            Assert.True(SpinWait.SpinUntil(() => device.ConnectionStatus.ConnectionType == ConnectionType.GPRS, 5000));
            _phone.Do("net off");
            Assert.True(SpinWait.SpinUntil(() => !device.ConnectionStatus.IsOnline, 5000));
            _phone.Do("net wifi");
            Assert.True(SpinWait.SpinUntil(() => device.ConnectionStatus.ConnectionType == ConnectionType.Wifi, 5000));

            // Bluetooth changes are read back at once, with no wait. The last step turns it on
            // again for later tests.
            Assert.True(device.IsBluetoothEnabled);
            _phone.Do("bluetooth off");
            Assert.False(device.IsBluetoothEnabled);
            _phone.Do("bluetooth on");
        }
    }
}
