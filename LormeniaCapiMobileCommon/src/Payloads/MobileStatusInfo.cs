/*
 * Returns an access token and whether the console was deactivated; the parameterless constructor
 * leaves the flag false and the token null.
 */
namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileStatusInfo
    {
        public MobileStatusInfo(bool consoleDeactivated)
        {
            ConsoleDeactivated = consoleDeactivated;
        }
        public MobileStatusInfo()
        {
        }
        public string AccessToken { get; set; }
        public bool ConsoleDeactivated { get; set; }
    }
}
