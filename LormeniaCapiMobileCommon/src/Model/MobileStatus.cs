/*
 * Bundles a device, an encrypted end-user login and an access token into one status payload.
 */
namespace Lormenia.Capi.Mobile.Common.Model
{
    public class MobileStatus
    {
        public MobileDevice MobileDevice { get; set; }
        public MobileEndUserLogin MobileEndUserLogin { get; set; }
        public string AccessToken { get; set; }
    }
}
