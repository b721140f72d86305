/*
 * Request that carries only the EncryptedLoginInfo string, set after construction.
 */
namespace Lormenia.Panel.Mobile.Common.Request
{
    public class PanelistLoginRequest
    {
        public PanelistLoginRequest(){}

        public string EncryptedLoginInfo { get; set; }
    }
}
