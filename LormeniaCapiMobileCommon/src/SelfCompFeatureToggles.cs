/*
 * Declares a container for self-completion feature toggles; it has no members.
 */
namespace Lormenia.Capi.Mobile.Common
{
    public class SelfCompFeatureToggles
    {
    }
}
