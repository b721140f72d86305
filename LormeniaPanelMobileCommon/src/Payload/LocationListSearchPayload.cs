/*
 * Payload that wraps a list of MobileLocationList records; the list may be null or empty.
 */
using System.Collections.Generic;
using Lormenia.Panel.Mobile.Common.Model;

namespace Lormenia.Panel.Mobile.Common.Payload
{
    public class LocationListSearchPayload
    {
        public List<MobileLocationList> MobileLocationList { get; set; }
    }
}
