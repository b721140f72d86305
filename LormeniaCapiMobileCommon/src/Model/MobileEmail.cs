/*
 * Describes an email to send: the sender, the To, CC and BCC arrays, the subject, text and HTML
 * bodies, an integer encoding, and which body format applies.
 */
namespace Lormenia.Capi.Mobile.Common.Model
{
    public class MobileEmail
    {
        public string From { get; set; }
        public string[] To { get; set; }
        public string[] CC { get; set; }
        public string[] BCC { get; set; }
        public string Subject { get; set; }
        public string BodyText { get; set; }
        public string BodyHtml { get; set; }
        public int Encoding { get; set; }
        public BodyFormat Type { get; set; }
    }
}
