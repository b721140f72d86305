/*
 * Reports whether a submitted bug report was processed; the parameterless constructor leaves the
 * flag false.
 */
namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileBugReportInfo
    {
        public MobileBugReportInfo()
        {
        }

        public MobileBugReportInfo(bool isProcessedSuccessfully)
        {
            IsProcessedSuccessfully = isProcessedSuccessfully;
        }

        public bool IsProcessedSuccessfully { get; set; }
    }
}
