/*
 * Extends an email with a project id and the output file name of a PDF.
 */
namespace Lormenia.Capi.Mobile.Common.Model
{
    public class MobilePdfEmail : MobileEmail
    {
        public string ProjectId { get; set; }
        public string OutputFileName { get; set; }
    }
}
