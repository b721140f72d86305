/*
 * Payload that carries only the integer id of a survey-to-list link.
 */
namespace Lormenia.Panel.Mobile.Common.Payload
{
    public class LocationSurveyLocationListUpdatePayload
    {
        public int LocationSurveyLocationListId { get; set; }
    }
}
