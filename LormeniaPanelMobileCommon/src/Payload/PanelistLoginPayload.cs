/*
 * Payload that carries only an access token string.
 */
namespace Lormenia.Panel.Mobile.Common.Payload
{
    public class PanelistLoginPayload
    {
        public string AccessToken { get; set; }
    }
}
