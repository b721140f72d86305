/*
 * Payload that carries an array of MobileLocation records alongside a separate list of result
 * strings.
 */
using System.Collections.Generic;
using Lormenia.Panel.Mobile.Common.Model;

namespace Lormenia.Panel.Mobile.Common.Payload
{
    public class LocationUpdatePayload
    {
        public MobileLocation[] MobileLocations { get; set; }
        /// <summary>
        /// Nothing here ties result entries to array positions, so any pairing with MobileLocations
        /// is left to the code that fills both.
        /// </summary>
        public List<string> UpdateResults { get; set; }
    }
}
