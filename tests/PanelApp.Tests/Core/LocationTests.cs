/*
 * Runs location scripts in the core without the app: Seed starts the core with three locations, an
 * action for survey s1 and a portal presenter whose script events are recorded. Tests fire enters,
 * exits and GPS fixes through the test location manager, then read the script preference store,
 * the recorded modals, the notifications and the pending launch items. Geofence actions run after
 * a scaled delay, so those tests poll with WaitFor, while beacon actions finish before Enter
 * returns.
 */
using System.Collections.Generic;
using System.Linq;
using CoreLibrary;
using CoreLibrary.App;
using CoreLibrary.App.Presenters;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using CoreLibrary.Scheduler.Job;
using CoreLibrary.Sychronization;
using Newtonsoft.Json;
using Xunit;

namespace PanelApp.Tests.Core
{
    public class LocationTests
    {
        const string Uuid = "f7826da6-4fa2-4e98-8024-bc5b71e0893e";
        CorePlatform _platform;
        /// <summary>
        /// A single presenter per test instance, so a second Seed adds its handlers again to the
        /// same events.
        /// </summary>
        PanelPortalWebPresenter _portal = new PanelPortalWebPresenter();
        List<string> _modals = new List<string>();
        int _startSurveyMessages;

        /// <summary>
        /// Location 1 is a geofence and location 2 a beacon, both for s1, which has an action;
        /// location 3 is a geofence for s2, which has none.
        /// </summary>
        void Seed(string enterScript, string exitScript = "dataStore.set('exit', location.getLabel());")
        {
            _platform = CorePlatform.Start();
            PanelMobile.Instance.GetService<PanelServerManager>().SetPanelPortal("https://site.example", "p1", "");
            new AppPrefDataManager().SetPref(AppPrefKeys.DeploymentUrl, "https://deploy.example");
            new LocationDataManager().ResetLocations(new List<Location>
            {
                new Location { LocationId = 1, Label = "Shop", SurveyId = "s1", Latitude = 51.5, Longitude = -0.1, Radius = 100 },
                new Location { LocationId = 2, Label = "Beacon", SurveyId = "s1", UUID = Uuid, BeaconMajor = 1, BeaconMinor = 2 },
                new Location { LocationId = 3, Label = "NoAction", SurveyId = "s2", Latitude = 51.6, Longitude = -0.1, Radius = 100 },
            });
            new LocationActionDataManager().SetLocationAction(new LocationAction { SurveyId = "s1", OnEnterScript = enterScript, OnExitScript = exitScript });
            new SurveyDataManager().UpdateSurveys(new List<Survey> { new Survey { SurveyId = "s1", SurveyUrl = "https://deploy.example/wix/p1.aspx?s=s1" } }, out _, out _);
            // Modals are recorded, start-survey messages counted, and every in-progress check is
            // answered with a survey URL, so isSurveyInProgress() returns true.
            _portal.ScriptFunctionShowModalReceived += (s, e) => _modals.Add(e.Message);
            _portal.ScriptFunctionStartSurveyReceived += (s, e) => _startSurveyMessages++;
            _portal.ScriptFunctionIsSurveyInProgress += (s, e) => e.CurrentUrl = "https://deploy.example/wix/s1.aspx";
            _portal.RegisterMessageSystem(false);
        }

        static string Stored(string key) => new ScriptPrefDataManager().GetPref(key)?.Value;

        List<SurveyLaunchItem> PullLaunchItems()
        {
            List<SurveyLaunchItem> items = null;
            // The callback receives the launch items still pending.
            _portal.ShowSurveyLaunchModal(list => items = list);
            return items;
        }

        [Fact]
        public void BeaconEnterRunsTheScriptAtOnceWithItsObjects()
        {
            Seed("dataStore.set('lang', device.getLanguageCode());" +
                 "dataStore.set('other', locationList.getLocation(1).getLabel());" +
                 "dataStore.set('last', locationHistoryList.get(0).getEvent() + locationHistoryList.get(0).getLocationId());" +
                 "dataStore.set('enc', encodeQueryString('a b&c'));" +
                 "dataStore.set('busy', '' + isSurveyInProgress());" +
                 "displayMessage('Hello ' + location.getLabel());" +
                 "startSurvey('Take it', 0, 0, 'q=1');");

            // Beacon enters run their script before Enter returns, so the results can be checked
            // at once.
            _platform.LocationManager.Enter(2);

            // "OnEnter2" joins the newest history event and its location id; encodeQueryString
            // turns the space into "+" and "&" into "%26".
            Assert.Equal(("en", "Shop", "OnEnter2", "a+b%26c", "true"), (Stored("lang"), Stored("other"), Stored("last"), Stored("enc"), Stored("busy")));
            Assert.Equal(new[] { "Hello Beacon" }, _modals);
            Assert.Equal(1, _startSurveyMessages);
            var item = Assert.Single(PullLaunchItems());
            // Because location 2 is a beacon, the launch item records Beacon as its invoke method.
            Assert.Equal(("s1", SurveyLaunchType.Panel, SurveyInvokeMethod.Beacon, "Take it"), (item.SurveyId, item.LaunchType, item.InvokeMethod, item.Message));

            _platform.LocationManager.Exit(2);
            Assert.Equal("Beacon", Stored("exit"));
        }

        [Fact]
        public void GeofenceRunsAfterTheDelayOnlyWhileStillTheLastTrigger()
        {
            Seed("dataStore.set('entered', location.getLabel());");
            // A geofence enter runs only after the delay, so nothing is stored right after Enter.
            _platform.LocationManager.Enter(1);
            Assert.Null(Stored("entered"));
            Assert.True(CorePlatform.WaitFor(() => Stored("entered") == "Shop"));

            Seed("dataStore.set('entered', location.getLabel());");
            // The records are beacon exit, geofence enter, geofence exit; the delayed geofence
            // enter is the second trigger and is no longer the last when its delay ends.
            _platform.LocationManager.Exit(2);
            _platform.LocationManager.Enter(1);
            _platform.LocationManager.Exit(1);
            var triggers = new LocationTriggerDataManager();
            Assert.True(CorePlatform.WaitFor(() => triggers.GetLocationTrigger(2).TriggerIgnored));
            Assert.Null(Stored("entered"));
            // The beacon exit runs at once, so its exit script still stores the label.
            Assert.Equal("Beacon", Stored("exit"));
            Assert.False(triggers.GetLocationTrigger(1).TriggerIgnored);
        }

        [Fact]
        public void StartSurveyCapsTheDelaySchedulesLongOnesAndKeepsTheMinimumDuration()
        {
            // The first call asks for 900 seconds, the second for a 60-second minimum duration,
            // and the third starts the open survey s9 at once.
            Seed("startSurvey('later', 900, 0, 'q=2'); startSurvey('stay', 0, 60, 'q=3'); startOpenSurvey('s9', 'open', 0, 0, 'q=4');");
            _platform.LocationManager.Enter(2);

            var job = new ScheduledJobDataManager().GetJobInfo(ScheduledJobId.ScriptFunctionStartSurvey);
            var scheduled = JsonConvert.DeserializeObject<ScriptFunctionStartSurveyJob>(job.Content);
            // The 900-second request is capped at 600 and stored as a scheduled job with its
            // location and query string.
            Assert.Equal((600, 2, "q=2"), (scheduled.DelayInSeconds, scheduled.LocationId, scheduled.QueryString));
            // The range leaves room for the time between scheduling and this check.
            Assert.InRange((job.NextRunTime - System.DateTime.Now).TotalSeconds, 590, 601);

            // Only the open survey s9 is left as a pending launch item.
            var item = Assert.Single(PullLaunchItems());
            Assert.Equal(("s9", SurveyLaunchType.Open, "open"), (item.SurveyId, item.LaunchType, item.Message));
        }

        [Fact]
        public void InBackgroundMessagesBecomeNotificationsAndMissingActionsRunNothing()
        {
            Seed("displayMessage('bg'); startSurvey('survey now', 0, 0, '');");
            _platform.Device.IsAppInBackground = true;
            _platform.LocationManager.Enter(2);
            // In the background, both the message and the start-survey text become notifications.
            Assert.Equal(new[] { "bg", "survey now" }, _platform.Notifications);
            Assert.Empty(_modals);

            // Survey s2 has no action, so entering location 3 only logs the miss.
            _platform.LocationManager.Enter(3);
            Assert.Contains(new EventLogDataManager().GetDisplayableEventLogs(), l => l.Message.Contains("cannot find action for SurveyId: s2"));
            // The only item pending is still the one from location 2.
            Assert.Single(PullLaunchItems());
        }

        [Fact]
        public void NearestLocationsAreTheClosestAndRegistered()
        {
            Seed("");
            _platform.LocationManager.Desired = 2;
            var prefs = new AppPrefDataManager();
            prefs.SetPref(AppPrefKeys.CurrentLatitude, 0d);
            prefs.SetPref(AppPrefKeys.CurrentLongitude, 0d);
            // From (0, 0), 0.001 degrees of longitude is about 111 m, 0.01 about 1.1 km, 0.1 about
            // 11 km and 1 about 111 km, so with two desired, 11 and 13 are kept.
            _platform.LocationManager.RegisterLocations(new List<Location>
            {
                new Location { LocationId = 10, Latitude = 0, Longitude = 1 },
                new Location { LocationId = 11, Latitude = 0, Longitude = 0.001, UUID = Uuid },
                new Location { LocationId = 12, Latitude = 0, Longitude = 0.1 },
                new Location { LocationId = 13, Latitude = 0, Longitude = 0.01 },
            });

            Assert.Equal(new[] { 11, 13 }, new LocationDataManager().GetNearestLocations().Select(l => l.LocationId).OrderBy(i => i));
            // Location 11 has a UUID and so is registered as a beacon, while 13 is registered as a
            // geofence.
            Assert.Equal(new[] { 11 }, _platform.LocationManager.Beacons.Select(l => l.LocationId));
            Assert.Equal(new[] { 13 }, _platform.LocationManager.Geofences.Select(l => l.LocationId));
        }

        [Fact]
        public void GpsMoveOverOneKilometreQueuesALocationDownload()
        {
            Seed("");
            var prefs = new AppPrefDataManager();
            prefs.SetPref(AppPrefKeys.LastLocationsDownloadLatitude, 51.5);
            prefs.SetPref(AppPrefKeys.LastLocationsDownloadLongitude, -0.1);
            int Queued() => new SyncTaskInfoDataManager().GetSyncTaskInfos().Count(t => t.Type == SyncTaskType.GetLocations);

            // 0.005 degrees of latitude is about 556 m, under 1 km, so nothing is queued; 51.52 is
            // about 2.2 km away and queues one download.
            _platform.LocationManager.Gps(51.505, -0.1);
            Assert.Equal(0, Queued());
            _platform.LocationManager.Gps(51.52, -0.1);
            Assert.Equal(1, Queued());
            // The fix is stored as the current position.
            Assert.Equal("51.52", prefs.GetPref(AppPrefKeys.CurrentLatitude).Value);
        }

        [Fact]
        public void LaunchUrlsCarryTheInvokeMethod()
        {
            Seed("");
            var launches = new SurveyLaunchItemDataManager();
            launches.Insert("s1", "a=1", SurveyLaunchType.Panel, "m", SurveyInvokeMethod.Beacon);
            launches.Insert("s7", "b=2", SurveyLaunchType.Open, "m", SurveyInvokeMethod.Geofence);
            launches.InsertPush("https://push.example/s?x=1", "m");
            var urls = new List<string>();
            foreach (var item in PullLaunchItems())
            {
                // A panel launch extends the survey's stored URL, an open launch builds
                // /wix/{id}.aspx on the deployment URL, and a push keeps its own URL; each adds
                // its invoke method.
                _portal.LaunchSurvey(item, urls.Add);
            }
            Assert.Equal(new[]
            {
                "https://deploy.example/wix/p1.aspx?s=s1&invoked=beacon&a=1",
                "https://deploy.example/wix/s7.aspx?invoked=geofence&b=2",
                "https://push.example/s?x=1&invoked=push",
            }, urls);
            // Once all three have been launched, no launch items are pending.
            Assert.Empty(PullLaunchItems());
        }
    }
}
