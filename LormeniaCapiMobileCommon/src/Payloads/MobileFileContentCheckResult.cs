/*
 * Carries one flag that tells whether compared file hash values matched.
 */
namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileFileContentCheckResult
    {
        public bool HashValuesMatch { get; set; }
    }
}
