/*
 * Holds the string names of CAPI feature toggles as compile-time constants.
 */
namespace Lormenia.Capi.Mobile.Common
{
    public class CapiFeatureToggles
    {
        public const string MediaUpload = "mediaUpload";
        public const string UnassignRespondents = "unassignRespondents";
    }
}
