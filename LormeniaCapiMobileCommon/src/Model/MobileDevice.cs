using System;
using Lormenia.Capi.Mobile.Common;

namespace Lormenia.Capi.Mobile.Common.Model
{
    public class MobileDevice
    {
        public MobileDevice(string activationCode, string hardwareId, CommonConstants.PlatformType osName, string osVersion, Version appVersion, bool isDeviceDbEncrypted)
        {
            HardwareId = hardwareId;
            ActivationCode = activationCode;
            OsName = osName;
            OsVersion = osVersion;
            AppVersion = appVersion;
            IsDeviceDbEncrypted = isDeviceDbEncrypted;
        }
        public MobileDevice() { }

        /// <summary>
        /// A hardware ID for the mobile device.  This is required on devices that have hardware IDs and uses a GUID type as a backup mechanism
        /// </summary>
        public string HardwareId { get; set; }

        /// <summary>
        /// The activation code for the device to bind it to a specific console
        /// </summary>
        public string ActivationCode { get; set; }

        /// <summary>
        /// The name of the OS running on the Device
        /// </summary>
        public CommonConstants.PlatformType OsName { get; set; }

        /// <summary>
        /// The version of the OS running on the device
        /// </summary>
        public string OsVersion { get; set; }

        /// <summary>
        /// The version of the Lormenia Mobile CAPI application
        /// </summary>
        public Version AppVersion { get; set; }

        /// <summary>
        /// Define if remote device did store database file in encrypted mode
        /// </summary>
        public bool IsDeviceDbEncrypted { get; set; }
    }
}
