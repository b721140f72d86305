/*
 * Names how a survey was triggered, and gives the lowercase text values recorded under the invoked
 * query key. Unknown has no matching enum member.
 */
namespace CoreLibrary.App
{
    public enum SurveyInvokeMethod
    {
        Beacon,
        Geofence,
        Push
    }

    public static class SurveyInvokeMethodKeys  
    {
        public const string Unknown = "unknown";
        public const string Beacon = "beacon";
        public const string Geofence = "geofence";
        public const string Push = "push";

        public const string QueryKey = "invoked";
    }
}
