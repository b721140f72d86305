/*
 * Starts the core on a fresh root, then checks what initialization leaves behind: the databases,
 * the configuration read from the assets, the registered jobs and the behaviour of the three
 * preference stores.
 */
using System.IO;
using CoreLibrary;
using CoreLibrary.App;
using CoreLibrary.App.Configs;
using CoreLibrary.Data;
using Xunit;

namespace PanelApp.Tests.Core
{
    public class CoreStartTests
    {
        [Fact]
        public void InitializeCreatesDatabasesReadsConfigAndRegistersJobs()
        {
            var platform = CorePlatform.Start();

            // Both databases are created under the Database folder of this start's root.
            Assert.True(File.Exists(Path.Combine(platform.Root, "Database", CoreDatabaseManager.Name + ".db3")));
            Assert.True(File.Exists(Path.Combine(platform.Root, "Database", DeviceDatabaseManager.Name + ".db3")));
            Assert.True(ConfigService.IsLormeniaApp());
            // Read from the Brand JSON, where allowAdvertisingId is true.
            Assert.True(ConfigService.Brand.AllowAdvertisingId);
            Assert.NotNull(new ScheduledJobDataManager().GetJobInfo(ScheduledJobId.UploadEventLogs));
        }

        [Fact]
        public void MissingServiceThrows()
        {
            CorePlatform.Start();
            // CorePlatform implements ILogChecker but never registers itself as one.
            Assert.Throws<PanelMobileMissingServiceException>(() => PanelMobile.Instance.GetService<ILogChecker>());
        }

        [Fact]
        public void PreferencesInsertDefaultsStoreDoublesAndDelete()
        {
            CorePlatform.Start();
            var prefs = new AppPrefDataManager();
            // The first read stores its default, so a later read with another default still
            // returns "first".
            Assert.Equal("first", prefs.GetPref("k", "first").Value);
            Assert.Equal("first", prefs.GetPref("k", "second").Value);
            prefs.SetPref("lat", 51.25);
            Assert.Equal(51.25, prefs.GetPrefDouble("lat", 0));
            // A key never set returns the default given.
            Assert.Equal(7.5, prefs.GetPrefDouble("missing", 7.5));

            var device = new DevicePrefDataManager();
            device.SetPref("d", "1");
            Assert.Equal("1", device.GetPref("d").Value);
            // Device and app preferences are separate stores, so a key set in one is absent from
            // the other.
            Assert.Null(prefs.GetPref("d"));

            var script = new ScriptPrefDataManager();
            script.SetPref("s", "v");
            script.DeletePref("s");
            Assert.Null(script.GetPref("s"));
        }
    }
}
