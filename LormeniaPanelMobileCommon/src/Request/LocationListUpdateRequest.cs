/*
 * Request that wraps a single MobileLocationList record.
 */
using Lormenia.Panel.Mobile.Common.Model;

namespace Lormenia.Panel.Mobile.Common.Request
{
    public class LocationListUpdateRequest
    {
        public MobileLocationList MobileLocationList { get; set; }
    }
}
