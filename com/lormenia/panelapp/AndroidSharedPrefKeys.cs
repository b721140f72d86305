/*
 * Shared preference keys for when the device and the alarm last moved, stored as ticks, and for
 * whether location updates were reduced.
 */
namespace com.lormenia.panelapp
{
    public static class AndroidSharedPrefKeys
    {
		public const string DeviceLastMovedTicks = "DeviceLastMovedTicks";
		public const string AlarmLastMovedTicks = "NextAlarmLastMovedTicks";
		public const string LocationUpdatesReduced = "LocationUpdatesReduced";
    }
}
