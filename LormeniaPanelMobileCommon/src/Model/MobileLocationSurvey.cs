/*
 * Plain data record that pairs a survey id with a survey URL string.
 */
namespace Lormenia.Panel.Mobile.Common.Model
{
    public class MobileLocationSurvey
    {
        public string SurveyId { get; set; }
        public string SurveyUrl { get; set; }
    }
}
