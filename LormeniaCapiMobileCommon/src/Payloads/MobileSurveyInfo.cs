/*
 * Describes a survey for the mobile client: its project code and name, script code type, sync and
 * limited-survey flags, an error flag, and which navigation buttons to hide.
 */
namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileSurveyInfo
    {
        public string ProjectCode { get; set; }
        public string SurveyName { get; set; }
        public CommonConstants.SurveyScriptCodeType ScriptCodeType { get; set; }
        public bool IsSynchronizationEnabled { get; set; }
        public bool IsCapiLimitedSurvey { get; set; }
        public bool IsErrorSurvey { get; set; }
        /// <summary>
        /// Nullable, so an unset value stays distinct from an explicit true or false.
        /// </summary>
        public bool? AllowModifyComplete { get; set; }
        public bool HideBackButton { get; set; }
        public bool HideNextButton { get; set; }
        public bool HideBackToQuestionButton { get; set; }
        public bool HideFastForwardButton { get; set; }

        public MobileSurveyInfo()
        {
        }

        /// <summary>
        /// Sets only the project code and error flag; every other member keeps its default.
        /// </summary>
        public MobileSurveyInfo(string projectCode, bool isErrorSurvey)
        {
            ProjectCode = projectCode;
            IsErrorSurvey = isErrorSurvey;
        }
    }
}
