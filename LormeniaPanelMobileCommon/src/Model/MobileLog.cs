/*
 * Plain data record for one device log entry: device timestamp, server, hardware and platform
 * details, an array of recipients and the log text.
 */
using System;

namespace Lormenia.Panel.Mobile.Common.Model
{
	public class MobileLog
	{
		public DateTime DeviceTimestamp { get; set; }
		public string Server { get; set; }
		public string HardwareId { get; set; }
		/// <summary>
		/// Uses the same CommonConstants.PlatformType enumeration as DeviceUpdateRequest.
		/// </summary>
		public CommonConstants.PlatformType PlatformType { get; set; }
		public string PlatformModel { get; set; }
		public string PlatformOs { get; set; }
		public string[] Recipients { get; set; }
		public string Log { get; set; }
	}
}
