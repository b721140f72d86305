/*
 * Payload that wraps a list of MobileLocation records; the list may be null or empty.
 */
using System.Collections.Generic;
using Lormenia.Panel.Mobile.Common.Model;

namespace Lormenia.Panel.Mobile.Common.Payload
{
    public class LocationsSearchPayload
    {
        public List<MobileLocation> MobileLocations { get; set; }
    }
}
