/*
 * Payload that wraps a list of MobileLocationSurvey records, each pairing a survey id with a URL.
 */
using System.Collections.Generic;
using Lormenia.Panel.Mobile.Common.Model;

namespace Lormenia.Panel.Mobile.Common.Payload
{
    public class LocationSurveysSearchPayload
    {
        public List<MobileLocationSurvey> MobileLocationSurveys { get; set; }
    }
}
