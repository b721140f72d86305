/*
 * Request that carries an array of MobileLocation records.
 */
using Lormenia.Panel.Mobile.Common.Model;

namespace Lormenia.Panel.Mobile.Common.Request
{
    public class LocationUpdateRequest
    {
        public MobileLocation[] MobileLocations { get; set; }
    }
}
