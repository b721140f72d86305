/*
 * Request that wraps a single MobileLocationAction record.
 */
using Lormenia.Panel.Mobile.Common.Model;

namespace Lormenia.Panel.Mobile.Common.Request
{
    public class LocationActionsUpdateRequest
    {
        public MobileLocationAction MobileLocationAction { get; set; }
    }
}
