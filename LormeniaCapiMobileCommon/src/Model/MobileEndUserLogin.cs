/*
 * Wraps end-user login details as a single encrypted string.
 */
namespace Lormenia.Capi.Mobile.Common.Model
{
    public class MobileEndUserLogin
    {
        public MobileEndUserLogin() { }
        public string EncryptedLoginInfo { get; set; }
    }
}
