/*
 * Request that links a survey id to a location list id.
 */
namespace Lormenia.Panel.Mobile.Common.Request
{
    public class LocationSurveyLocationListUpdateRequest
    {
        /// <summary>
        /// Declaring this constructor removes the implicit parameterless one, so both values must
        /// be supplied when the object is built.
        /// </summary>
        public LocationSurveyLocationListUpdateRequest(string surveyId, int listId)
        {
            SurveyId = surveyId;
            ListId = listId;
        }

        public string SurveyId { get; set; }
        public int ListId { get; set; }
    }
}
