/*
 * Payload that wraps a single MobileLocationAction record, which may be null when none is set.
 */
using Lormenia.Panel.Mobile.Common.Model;

namespace Lormenia.Panel.Mobile.Common.Payload
{
    public class LocationActionsSearchPayload
    {
        public MobileLocationAction MobileLocationAction { get; set; }
    }
}
