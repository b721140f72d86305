/*
 * Runs real sync tasks through ISyncTaskService against an in-process StandInServer loaded from
 * panel-data.json. The server is reached through the StandInHttpClientProvider installed on the
 * platform. The constructor starts the server and the platform and sets the portal to
 * rest.demo.example with panel p0000000000. Dispose stops both and deletes the PEM file. Tests
 * queue work with Run, then assert on the server's data model or count served request lines with
 * ServedCount. LogIn writes the login prefs directly instead of going through PanelistManager.
 */
using System;
using System.IO;
using System.Linq;
using CoreLibrary;
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.App.Presenters;
using CoreLibrary.Data;
using CoreLibrary.Sychronization;
using CoreLibrary.Sychronization.Task;
using Lormenia.Panel.Mobile.Common;
using Lormenia.Panel.Mobile.Common.Model;
using PanelApp.Tests.Core;
using PanelServerStandIn;
using Xunit;

namespace PanelApp.Tests.Server
{
    /// <summary>The sync tasks queued through the real SyncTaskService against the stand-in with the sample data.</summary>
    public class ServerSyncTests : IDisposable
    {
        private const string Panel = "p0000000000";
        /// <summary>
        /// Unique for each test instance. Dispose deletes it.
        /// </summary>
        private readonly string _pem = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pem");
        private readonly StandInServer _server;
        private readonly CorePlatform _platform;
        private readonly AppPrefDataManager _prefs;

        public ServerSyncTests()
        {
            _server = StandInServer.Start(Path.Combine(AppContext.BaseDirectory, "panel-data.json"), 0, _pem);
            // The platform's HTTP clients come from this provider, which routes them to _server.
            _platform = CorePlatform.Start(p => p.HttpClientProvider = new StandInHttpClientProvider(_server));
            _prefs = new AppPrefDataManager();
            // Every test starts with this portal. Tests that need another portal call
            // SetPanelPortal again.
            PanelMobile.Instance.GetService<PanelServerManager>().SetPanelPortal("https://rest.demo.example", Panel, "");
        }

        public void Dispose()
        {
            CorePlatform.Stop();
            _server.Dispose();
            File.Delete(_pem);
        }

        /// <summary>
        /// Throws unless the server data holds exactly one panelist with that id.
        /// </summary>
        private Panelist Panelist(int id) => _server.Data.Panelists.Single(p => p.PanelistId == id);

        /// <summary>
        /// Counts the served lines that contain the fragment. A line looks like "GET host/path
        /// -&gt; 200".
        /// </summary>
        private int ServedCount(string part) => _server.Served.Count(l => l.Contains(part));

        /// <summary>
        /// Sets the status, panelist 1001 and the ticket as prefs only. The server then accepts or
        /// refuses the ticket.
        /// </summary>
        private void LogIn(string ticket)
        {
            _prefs.SetPref(AppPrefKeys.CurrentWebLoginStatus, "loggedin");
            _prefs.SetPref(AppPrefKeys.CurrentPanelistId, "1001");
            _prefs.SetPref(AppPrefKeys.AuthenticationTicket, ticket);
        }

        /// <summary>Queues the task (if any), starts the sync service and waits until the queue is worked off.</summary>
        private static void Run(BaseSyncTask task = null)
        {
            var sync = PanelMobile.Instance.GetService<ISyncTaskService>();
            if (task != null)
            {
                sync.AddSyncTask(task);
            }
            CorePlatform.OutsideTestContext(sync.Start);
            var infos = new SyncTaskInfoDataManager();
            // Waits on all three states, because a task can sit InQueue or in Progress after it
            // leaves Ready.
            Assert.True(CorePlatform.WaitFor(() => !infos.HasSyncTask(SyncTaskStatus.Ready) &&
                !infos.HasSyncTask(SyncTaskStatus.InQueue) && !infos.HasSyncTask(SyncTaskStatus.Progress)));
        }

        /// <summary>
        /// Returns IsActivated from the presenter's ActivationFinished event, or null if WaitFor
        /// gives up first. The presenter is registered before queueing so the message is not
        /// missed, and it is unregistered afterwards.
        /// </summary>
        private static bool? Activate(Action queue)
        {
            bool? result = null;
            var presenter = new PanelInitPresenter();
            presenter.ActivationFinished += (sender, args) => result = args.IsActivated;
            presenter.RegisterMessageSystem(false);
            queue();
            Run();
            CorePlatform.WaitFor(() => result != null);
            presenter.UnregisterMessageSystem(true);
            return result;
        }

        [Fact]
        public void ActivationStoresDeploymentUrlFromLocationHeader()
        {
            // The stored deployment URL comes from the activation response and drops the trailing
            // slash.
            _server.Data.DeploymentUrl = "https://deploy.example/panel/";
            Assert.True(Activate(() => new PanelInitPresenter().ConnectToDemo()));
            Assert.Equal("https://deploy.example/panel", PanelMobile.Instance.GetService<PanelServerManager>().GetDeploymentUrl());
            Assert.Equal(1, ServedCount("GET rest.demo.example/api/panelmobile/v1/activation -> 200"));
        }

        [Fact]
        public void ActivationFailingThreeTimesReportsFalse()
        {
            // On this path the activation request is answered 404.
            PanelMobile.Instance.GetService<PanelServerManager>().SetPanelPortal("https://rest.demo.example/nopanel", Panel, "");
            var sync = PanelMobile.Instance.GetService<ISyncTaskService>();
            Assert.False(Activate(() => sync.AddSyncTask(new ActivationTask())));
            // The task tries three times, reports false and stores no deployment URL.
            Assert.Equal(3, ServedCount("/nopanel/api/panelmobile/v1/activation -> 404"));
            Assert.Equal("", PanelMobile.Instance.GetService<PanelServerManager>().GetDeploymentUrl());
        }

        [Fact]
        public void LoginStatusStoresTicketRegistersDeviceAndLoginTaskGetsNewToken()
        {
            var panelists = PanelMobile.Instance.GetService<PanelistManager>();
            // A loggedin status with a ticket makes sync available. The following Run, with no
            // task of its own, registers device-1 for panelist 1001.
            panelists.UpdateLoginStatus("loggedin", 1001, "demo", "demo-ticket-1001");
            Assert.True(panelists.CheckSyncAvailable());
            Run();
            Assert.Equal("device-1", Panelist(1001).Devices.Single().HardwareId);

            // LoginTask exchanges this encrypted token for a new ticket. The server adds a token,
            // and the client keeps the newest one as its ticket.
            panelists.SetEncrpytedToken("demo-login-1001");
            Run(new LoginTask { PanelId = Panel });
            Assert.Equal(2, Panelist(1001).Tokens.Count);
            Assert.Equal(Panelist(1001).Tokens.Last(), panelists.GetAuthenticationTicket());

            string ticket = panelists.GetAuthenticationTicket();
            // A token that the server refuses with 401 leaves the previous ticket in place.
            panelists.SetEncrpytedToken("tampered");
            Run(new LoginTask { PanelId = Panel });
            Assert.Equal(1, ServedCount("login/p0000000000 -> 401"));
            Assert.Equal(ticket, panelists.GetAuthenticationTicket());

            // Logging out clears the ticket and turns sync off.
            panelists.UpdateLoginStatus("loggedout", 1001, "demo", "");
            Assert.Equal("", panelists.GetAuthenticationTicket());
            Assert.False(panelists.CheckSyncAvailable());
        }

        [Fact]
        public void DeviceRegistrationWithoutTicketSendsPanelistIdAndIsSkippedWithoutOne()
        {
            _prefs.SetPref(AppPrefKeys.CurrentPanelistId, "1002");
            // No ticket is set, so registration identifies the panelist by id 1002. The device
            // record carries the test platform's hardware id, platform, model and app version.
            Run(new RegisterDeviceTask { PanelId = Panel });
            var device = Panelist(1002).Devices.Single();
            Assert.Equal(("device-1", CommonConstants.PlatformType.Android, "Test", "1.2.3"),
                (device.HardwareId, device.PlatformType, device.PlatformModel, device.AppVersion));

            // With panelist id 0 the task sends nothing, so only the first registration reached
            // /device.
            _prefs.SetPref(AppPrefKeys.CurrentPanelistId, "0");
            Run(new RegisterDeviceTask { PanelId = Panel });
            Assert.Equal(1, ServedCount("/device"));
        }

        [Fact]
        public void PanelistInfoUploadsAdvertisingIdOnlyWhenAdTrackingIsAllowed()
        {
            LogIn("demo-ticket-1001");
            _platform.Device.AdvertisingId = "ad-42";
            // With ad tracking off, the task makes no request at all.
            _platform.Device.IsAdTrackingAllowed = false;
            Run(new UploadPanelistInfoTask { PanelId = Panel });
            Assert.Empty(_server.Served);

            _platform.Device.IsAdTrackingAllowed = true;
            Run(new UploadPanelistInfoTask { PanelId = Panel });
            Assert.Equal("ad-42", Panelist(1001).AdId);
        }

        [Fact]
        public void CallWithoutValidTicketIsRefusedAndLoggedAsSyncError()
        {
            // A ticket that the server does not recognise.
            LogIn("forged-ticket");
            _platform.Device.AdvertisingId = "ad-42";
            Run(new UploadPanelistInfoTask { PanelId = Panel });
            Assert.Null(Panelist(1001).AdId);
            Assert.Equal(1, ServedCount("panelistinfo/p0000000000 -> 401"));
            // The newest event log is an Error, and its Properties JSON carries the HTTP status as
            // a string.
            var error = new EventLogDataManager().GetEventLogs(0, 1000).Last();
            Assert.Equal(CommonConstants.EventLogType.Error, error.Type);
            Assert.Contains("\"StatusCode\":\"401\"", error.Properties);

            // A failure of the core's own, with no HTTP status, is logged without one.
            EventLogger.SyncError("no status", new System.Collections.Generic.Dictionary<string, object>(),
                new SyncTaskEventArgs { FailedExcpetion = new PanelMobilePathNotInitailizedException() });
            error = new EventLogDataManager().GetEventLogs(0, 1000).Last();
            Assert.Equal("no status", error.Message);
            Assert.DoesNotContain("StatusCode", error.Properties);
        }

        [Fact]
        public void EventLogsAreSkippedOnCellularAndUploadedInBatchesOnWifi()
        {
            // Adds 60 logs to whatever the platform has already logged, so count holds the real
            // total.
            for (int i = 0; i < 60; i++)
            {
                EventLogger.AppInfo("log " + i);
            }
            var logs = new EventLogDataManager();
            int count = logs.GetEventLogs(0, 1000).Count;

            // On a cellular connection the upload sends nothing and keeps every log.
            _platform.Device.ConnectionStatus = new ConnectionInfo { IsOnline = true, ConnectionType = ConnectionType.GPRS };
            Run(new UploadEventLogsTask());
            Assert.Empty(_server.Served);
            Assert.Equal(count, logs.GetEventLogs(0, 1000).Count);

            _platform.Device.ConnectionStatus = new ConnectionInfo { IsOnline = true, ConnectionType = ConnectionType.Wifi };
            Run(new UploadEventLogsTask());
            // Logs are uploaded in batches of 50. If count were 63, for example, the server would
            // get 50 and then 13, and the last batch would end with "log 59".
            Assert.Equal(new[] { 50, count - 50 }, _server.Data.EventLogs.Select(b => b.EventLogs.Count));
            Assert.Equal("log 59", _server.Data.EventLogs[1].EventLogs.Last().Message);
            Assert.Equal(("device-1", "Wifi"), (_server.Data.EventLogs[0].DeviceId, _server.Data.EventLogs[0].ConnectionType));
            // Uploaded logs are deleted locally.
            Assert.Empty(logs.GetEventLogs(0, 1000));
        }

        [Fact]
        public void LocationSyncStoresSurveysActionsAndLocationsNearbyAndFollowsGpsMoves()
        {
            // An extra location with an invalid beacon Uuid. It is expected to be left out of the
            // stored locations, which end as 1 and 3.
            _server.Data.Locations.Add(new StoredLocation
            {
                Modified = DateTime.UtcNow,
                Location = new MobileLocation { LocId = 9, Label = "Bad beacon", Lat = 43.65, Lng = -79.38, Radius = 10, Uuid = "not-a-uuid", SurveyId = "s200" }
            });
            LogIn("demo-ticket-1001");
            _prefs.SetPref(AppPrefKeys.CurrentLatitude, 43.65);
            _prefs.SetPref(AppPrefKeys.CurrentLongitude, -79.38);
            Run(new DownloadLocationsAndActionsTask { PanelId = Panel });

            Assert.Equal(new[] { "s100", "s200" }, new SurveyDataManager().GetSurveyIds().OrderBy(s => s));
            Assert.Equal(_server.Data.LocationActions[0].OnLocationEnter, new LocationActionDataManager().GetLocationAction("s100").OnEnterScript);
            Assert.Equal(new[] { 1, 3 }, new LocationDataManager().GetLocations().Select(l => l.LocationId).OrderBy(i => i));
            // Location 3 becomes the only beacon and location 1 the only geofence.
            Assert.Equal(3, _platform.LocationManager.Beacons.Single().LocationId);
            Assert.Equal(1, _platform.LocationManager.Geofences.Single().LocationId);
            Assert.Equal(1, ServedCount("3 locations within 100000 m of (43.65, -79.38)"));

            // A GPS move of 0.05 degrees of latitude triggers a download at the new position
            // without any queued task.
            _platform.LocationManager.Gps(43.70, -79.38);
            Run();
            Assert.Equal(1, ServedCount("locations?panelId=p0000000000&lat=43.7&"));
            // A further 0.001-degree move sends no new request, so the total stays at two location
            // downloads.
            _platform.LocationManager.Gps(43.701, -79.38);
            Run();
            Assert.Equal(2, ServedCount("/api/panelmobile/v1/locations?"));
        }

        [Fact]
        public void LocationSyncKeepsDataOn304AndRemovesUnassignedSurveys()
        {
            LogIn("demo-ticket-1001");
            _prefs.SetPref(AppPrefKeys.CurrentLatitude, 43.65);
            _prefs.SetPref(AppPrefKeys.CurrentLongitude, -79.38);
            Run(new DownloadLocationsAndActionsTask { PanelId = Panel });
            // The next edit changes the script without touching Modified. The second download is
            // then answered 304 and keeps this script.
            string script = _server.Data.LocationActions[0].OnLocationEnter;

            _server.Data.LocationActions[0].OnLocationEnter = "displayMessage('changed');";
            Run(new DownloadLocationsAndActionsTask { PanelId = Panel });
            // Three requests in total were answered 304.
            Assert.Equal(3, ServedCount("-> 304"));
            Assert.Equal(script, new LocationActionDataManager().GetLocationAction("s100").OnEnterScript);

            // After Modified is bumped and s200 is dropped from the panelist, the third download
            // stores the new script and removes s200's survey and action, leaving only location 1.
            _server.Data.LocationActions[0].Modified = DateTime.UtcNow;
            Panelist(1001).SurveyIds.Remove("s200");
            Run(new DownloadLocationsAndActionsTask { PanelId = Panel });
            Assert.Equal("displayMessage('changed');", new LocationActionDataManager().GetLocationAction("s100").OnEnterScript);
            Assert.Equal(new[] { "s100" }, new SurveyDataManager().GetSurveyIds());
            Assert.Null(new LocationActionDataManager().GetLocationAction("s200"));
            Assert.Equal(new[] { 1 }, new LocationDataManager().GetLocations().Select(l => l.LocationId));
        }
    }
}
