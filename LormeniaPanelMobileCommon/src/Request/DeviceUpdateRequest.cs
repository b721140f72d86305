/*
 * Flat request that describes one device for a panelist: ids, custom and push tokens, platform
 * details, and app version and brand.
 */
namespace Lormenia.Panel.Mobile.Common.Request
{
	public class DeviceUpdateRequest
	{
		public int PanelistId { get; set; }	
		public string CustomToken { get; set; }
		public string HardwareId { get; set; }
		public string PushId { get; set; }
		/// <summary>
		/// Uses the same CommonConstants.PlatformType enumeration as MobileLog, so both share one
		/// set of platform values.
		/// </summary>
		public CommonConstants.PlatformType PlatformType { get; set; }
		public string PlatformModel { get; set; }
		public string PlatformOs { get; set; }
		public string AppVersion { get; set; }
		public string AppBrandId { get; set; }
	}
}
