using Lormenia.Capi.Mobile.Common.Model;
using System.Collections.Generic;

namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileEventLogs
    {
        /// <summary>
        /// PlatformType
        /// </summary>
        public CommonConstants.PlatformType PlatformType { get; set; }

        /// <summary>
        /// OS Version
        /// </summary>
        public string OsVersion { get; set; }

        /// <summary>
        /// App Version
        /// </summary>
        public string AppVersion { get; set; }

        /// <summary>
        /// The Device Model
        /// </summary>
        public string DeviceModel { get; set; }

        /// <summary>
        /// The Connection Type
        /// </summary>
        public string ConnectionType { get; set; }

        /// <summary>
        /// Application name
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// Device Id
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// EventLogs list
        /// </summary>
        public List<MobileEventLog> EventLogs { get; set; }
    }
}
