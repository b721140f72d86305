/*
 * Drives the app on a shared test phone through text commands (network, Bluetooth, GPS position,
 * beacon, dialog and tap commands) and checks what the screen shows. Each test first brings the
 * phone to a logged-in console whose location data has finished downloading. Because the phone
 * outlives each test, every test ends by dismissing its dialogs and switching the beacon off or
 * Bluetooth back on.
 */
using System;
using System.Linq;
using CoreLibrary.App;
using CoreLibrary.Data;
using CoreLibrary.Sychronization;
using Xunit;

namespace PanelApp.Tests.App
{
    [Collection("App")]
    public class LocationOnDeviceTests
    {
        /// <summary>
        /// Beacon command prefix; tests append "on" or "off" to enter or leave the beacon's range.
        /// </summary>
        private const string Beacon = "beacon f7826da6-4fa2-4e98-8024-bc5b71e0893e 100 1 ";
        private readonly AppPhone _phone;

        public LocationOnDeviceTests(AppPhone phone)
        {
            _phone = phone;
        }

        /// <summary>The console of a logged-in panelist whose surveys, actions and nearby locations are downloaded.</summary>
        private void LoggedInNear(double latitude, double longitude)
        {
            // Wi-Fi and Bluetooth go on first, because an earlier test may have left the network
            // off or Bluetooth disabled.
            _phone.Do("net wifi", "bluetooth on");
            _phone.OpenConsole();
            // Hands the console a bridge URL carrying a logged-in status, so the app treats the
            // panelist as logged in.
            _phone.Do("web lormeniamobilebridge://updateLoginStatus?data=[\"loggedin\",\"1001\",\"ann\",\"demo-ticket-1001\"]&return=false&_='v'");
            // Going home and reopening brings the app back to the foreground at the new position,
            // which starts the downloads waited for below.
            _phone.Do($"geo {latitude} {longitude}", "home", "open", "wait 0.5");
            var sync = PanelMobile.Instance.GetService<ISyncTaskService>();
            // Ready means the sync has gone idle with nothing queued, and location 3 and the
            // action for survey s200 are stored.
            Assert.True(Core.CorePlatform.WaitFor(() => !sync.IsSyncing && !new SyncTaskInfoDataManager().HasSyncTask(SyncTaskStatus.Ready)
                && new LocationDataManager().GetLocation(3) != null && new LocationActionDataManager().GetLocationAction("s200") != null));
            _phone.Do("wait 1.2");
            // Any alerts raised by the login or the download are cancelled, so each test starts on
            // a bare console.
            while (_phone.Host.Execute("show").Contains("dialog:"))
            {
                _phone.Do("dialog cancel", "wait 1.2");
            }
        }

        [Fact]
        public void GeofenceEnterRunsItsScriptAfterTheDelayAndABeaconAtOnceAlsoInTheBackground()
        {
            LoggedInNear(43.60, -79.38);
            // After ten seconds inside the geofence, no dialog may show yet, because geofence
            // scripts run only after a delay.
            _phone.Do("geo 43.6453 -79.3806", "wait 10");
            Assert.DoesNotContain("Welcome to Union Station", _phone.Do("show"));
            _phone.ShowUntil("dialog: Welcome to Union Station, ann [OK]", 10);
            // The enter script counts visits in the script preference store.
            Assert.Equal("1", new ScriptPrefDataManager().GetPref("visits").Value);
            _phone.Do("dialog ok", "wait 1.2");

            // A beacon enter shows its dialog at once; cancelling it and then leaving the beacon
            // runs the exit script.
            _phone.Do(Beacon + "on", "wait 1.5");
            _phone.Do("dialog cancel", "wait 1.2", Beacon + "off");
            _phone.ShowUntil("dialog: One more question? [OK] [Cancel]");
            _phone.Do("dialog ok");
            // The survey opens with the beacon as its invoke method and the query string from the
            // exit script.
            _phone.ShowUntil("web web_view: " + _phone.Site + "/wix/s300.aspx?invoked=beacon&from=beacon-3");

            // Leaving the geofence (over 1 km) downloads again; its exit script sees the open survey and shows nothing.
            var locations = _phone.Served("/locations?");
            // From 43.6453 to 43.70 is about 6 km of latitude, far beyond the 1 km that triggers a
            // new download.
            _phone.Do("geo 43.70 -79.38");
            Assert.True(Core.CorePlatform.WaitFor(() => _phone.Served("/locations?") == locations + 1));
            Assert.True(Core.CorePlatform.WaitFor(() => new CoreLibrary.LocationTriggerScriptDataManager().GetLastLocationTrigger(0).TriggerType == LocationTriggerType.Exit, 20000));
            Assert.DoesNotContain("dialog:", _phone.Do("wait 1.5", "show"));

            _phone.Do("home", Beacon + "on");
            // In the background the beacon posts a notification; the screen line ends with the
            // message, and the text before its colon is the command that taps it.
            var posted = _phone.ShowUntil(": You are near our stand").Split('\n').Last(l => l.EndsWith(": You are near our stand"));
            // Tapping the notification must bring the console forward with the same message as a
            // dialog.
            var tapped = _phone.Do(posted.Substring(0, posted.IndexOf(':')), "wait 1.5", "show");
            Assert.Contains("activity: com.lormenia.panelapp.activities.ConsoleActivity", tapped);
            Assert.Contains("dialog: You are near our stand [OK] [Cancel]", tapped);
            _phone.Do("dialog cancel", Beacon + "off", "wait 1.5", "dialog cancel");
        }

        [Fact]
        public void SurveyLaunchDialogOpensTheSurveyOrWarnsOffline()
        {
            LoggedInNear(43.6544, -79.3807);
            _phone.Do(Beacon + "on");
            _phone.ShowUntil("dialog: You are near our stand [OK] [Cancel]");
            _phone.Do("dialog ok");
            // The dialog's OK opens the survey URL served for the beacon location.
            _phone.ShowUntil("web web_view: https://rest.demo.example/wix/s200.aspx?panel=1&invoked=beacon&beacon=1");

            // Offline, leaving the beacon raises a dialog whose OK should open a survey, so the
            // app warns instead.
            _phone.Do("net off", Beacon + "off", "wait 1.5", "dialog ok");
            _phone.ShowUntil("dialog: The survey cannot be accessed because no internet connection is available. [OK]");
            // Back online and on the portal home, a new beacon enter cancelled at once must leave
            // the portal URL showing and no dialog.
            _phone.Do("dialog ok", "net wifi", "tap navMenu_bt_home", Beacon + "on", "wait 1.5", "dialog cancel", "wait 0.5");
            Assert.Contains("web web_view: " + _phone.PortalUrl, _phone.Do("show"));
            Assert.DoesNotContain("dialog:", _phone.Do("show"));
            _phone.Do(Beacon + "off", "wait 1.5", "dialog cancel");
        }

        [Fact]
        public void BluetoothOffWithBeaconLocationsAlerts()
        {
            LoggedInNear(43.6544, -79.3807);
            // Returning to the foreground with Bluetooth off and beacon locations stored raises
            // the alert.
            _phone.Do("bluetooth off", "home", "open");
            _phone.ShowUntil("dialog: To participate in beacon triggered surveys, please turn on Bluetooth. [OK]");
            // Bluetooth goes back on so later tests on the shared phone can see beacons.
            _phone.Do("dialog ok", "bluetooth on");
        }
    }
}
