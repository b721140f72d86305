/*
 * Supplies Android device facts to shared code: build and package details, locale, network, GPS
 * and Bluetooth state. Most properties query the system or config on every read. A device id is
 * generated once and then read back from device preferences. The advertising id is looked up and
 * stored only when SaveAdvertisingId is called.
 */
using System;
using System.Collections.Generic;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Telephony;
using Lormenia.Panel.Mobile.Common;
using CoreLibrary.App;
using CoreLibrary.App.Configs;
using CoreLibrary.App.Logging;
using CoreLibrary.Data;
using CoreLibrary.Sychronization;
using CoreLibrary.Sychronization.Task;

namespace com.lormenia.panelapp
{
    public class AndroidDeviceManager : IDeviceManager
    {
        public string DeviceId
        {
            get
            {
                // The id is cached in device preferences. On first read the stored value is empty,
                // so an id is produced from the app context and saved, and later reads return the
                // saved value unchanged.
                var provider = new DevicePrefDataManager();

                var deviceId = provider.GetPref("devprefkeys_deviceId_2", "").Value;

                if (deviceId.Length == 0)
                {
                    deviceId = utils.DeviceIdentifierProvider.GetDeviceId(MainApplication.AppContext);
                    provider.SetPref(new CoreLibrary.Data.Model.DevicePref
                    {
                        Key = "devprefkeys_deviceId_2",
                        Value = deviceId
                    });
                }

                return deviceId;
            }
        }

        public string OS => Android.OS.Build.VERSION.Release;

        public string Model => Android.OS.Build.Model;

        public CommonConstants.PlatformType PlatformType => CommonConstants.PlatformType.Android;

        public string AppVersion
        {
            get
            {
                // Looks up the package info on each read and returns its version name.
                return MainApplication.AppContext.PackageManager.GetPackageInfo(
                    MainApplication.AppContext.PackageName, 0).VersionName;
            }
        }

        public ConnectionInfo ConnectionStatus => utils.NetworkManager.Current();

        public string PushRegistrationId
        {
            get
            {
                // Returns the push id stored under this key, read with an empty default.
                return new DevicePrefDataManager()
                    .GetPref("deviceprefkeys_pushid", "")
                    .Value;
            }
        }

        public string AppBrandId => ConfigService.Config.Id;

        public string AppName => ConfigService.Config.Android.AppName;

        public bool IsAppInBackground => AndroidActivityLifeCycleManager.IsApplicationInBackground();

        public bool IsGpsEnabled
        {
            get
            {
                var lm =
                    (LocationManager) MainApplication.AppContext.GetSystemService(Context.LocationService);

// getting GPS status
                return lm.IsProviderEnabled(LocationManager.GpsProvider);
            }
        }

        public bool IsBluetoothSupported => BluetoothAdapter.DefaultAdapter != null;

        /// <summary>
        /// Short-circuits to false when the device has no default Bluetooth adapter, so IsEnabled
        /// is only read on a real adapter.
        /// </summary>
        public bool IsBluetoothEnabled => IsBluetoothSupported && BluetoothAdapter.DefaultAdapter.IsEnabled;

        /// <summary>
        /// Always reports true on this platform.
        /// </summary>
        public bool IsAdTrackingAllowed => true;

        public bool IsBluetoothLEEnabled()
        {
            // Asks whether the device declares the classic and low-energy Bluetooth features. When
            // the check fails, missing beacon support is logged and false is returned.
            if (utils.AndroidUtils.HasFeature(new List<string>
                {"android.hardware.bluetooth", "android.hardware.bluetooth_le"}))
                return true;
            ConsoleLogger.Info("Beacon service not available");
            return false;
        }

        /// <summary>
        ///     Return the language code of current locale, which is an ISO 639 alpha-2 or alpha-3 language code.
        /// </summary>
        public string LanguageCode => MainApplication.AppContext.Resources.Configuration.Locale.Language;

        public void RequestAndSaveAdTrackingPermission(string panelId)
        {
            // Queues an upload of panelist info for the given panel with the sync task service,
            // rather than uploading directly.
            PanelMobile.Instance.GetService<ISyncTaskService>().AddSyncTask(new UploadPanelistInfoTask
            {
                PanelId = panelId
            });
        }

        public string SaveAdvertisingId()
        {
            Google.Ads.Identifier.AdvertisingIdClient.Info info = null;
            // A failed lookup is logged and swallowed, leaving info null so the method falls
            // through to return null.
            try
            {
                info = Google.Ads.Identifier.AdvertisingIdClient.GetAdvertisingIdInfo(MainApplication.AppContext);
            }
            catch (Exception ex)
            {
                EventLogger.AppError("Failed to retreive Ad Id", ex, false);
            }


            // Only a non-empty id is stored under the advertising id preference and returned. A
            // missing or empty one yields null and leaves any stored value as it was.
            if (null != info && !string.IsNullOrEmpty(info.Id))
            {
                new DevicePrefDataManager().SetPref("advertisingid", info.Id);
                ConsoleLogger.Info("Advertising ID: " + info.Id);
                return info.Id;
            }

            return null;
        }
    }
}
