/*
 * Describes what shared code asks a platform about the device: identifiers, OS and app details,
 * connectivity, push registration, app background state, GPS and Bluetooth state, language, and
 * advertising-ID consent.
 */
namespace CoreLibrary.App
{
	public interface IDeviceManager
	{
        string DeviceId { get; }

        string OS { get; }

        string Model { get; }

		Lormenia.Panel.Mobile.Common.CommonConstants.PlatformType PlatformType { get; }

		string AppVersion { get; }

        ConnectionInfo ConnectionStatus { get; }

        string PushRegistrationId { get; }
        bool IsAppInBackground { get; }
        bool IsGpsEnabled { get; }
        bool IsBluetoothSupported { get; }
        bool IsBluetoothEnabled { get; }

		string LanguageCode { get; }

        void RequestAndSaveAdTrackingPermission(string panelId);
        bool IsAdTrackingAllowed { get; }
        string SaveAdvertisingId();

		string AppBrandId { get; }
        string AppName { get; }
	}
}
