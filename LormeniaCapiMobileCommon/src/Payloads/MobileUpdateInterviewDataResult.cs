/*
 * Returns the outcome of an interview data update together with a checksum.
 */
namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileUpdateInterviewDataResult
    {
        public CommonConstants.CapiUpdateInterviewDataResult Result { get; set; }
        public string Checksum { get; set; }
    }
}
