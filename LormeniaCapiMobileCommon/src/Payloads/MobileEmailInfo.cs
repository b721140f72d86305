/*
 * Reports whether an email was sent; the parameterless constructor leaves the flag false.
 */
namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileEmailInfo
    {
        public MobileEmailInfo()
        {
        }

        public MobileEmailInfo(bool isSentSuccessfully)
        {
            IsSentSuccessfully = isSentSuccessfully;
        }

        public bool IsSentSuccessfully { get; set; }
    }
}
