/*
 * Request that carries raw log bytes together with the app id and version they came from.
 */
namespace Lormenia.Panel.Mobile.Common.Request
{
    public class MobileLogRequest
    {
        /// <summary>
        /// An empty constructor is kept next to the three-argument one, and the properties stay
        /// settable after either.
        /// </summary>
        public MobileLogRequest(){}

        public MobileLogRequest(string appId, string appVersion, byte[] rawContent)
        {
            AppId = appId;
            AppVersion = appVersion;
            // The array reference is stored as given, not copied, so later changes to the caller's
            // array show through.
            RawContent = rawContent;
        }

        public string AppVersion { get; set; }
        public string AppId { get; set; }
        public byte[] RawContent { get; set; }
    }
}
