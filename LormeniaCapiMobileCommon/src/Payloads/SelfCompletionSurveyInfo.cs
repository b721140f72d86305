/*
 * Describes a self-completion survey: its project code, name and description, an optional
 * respondent id, a file library folder, a language id, closing and completion limits, pause and
 * restart behaviour, an optional inactivity timeout in seconds, and the code needed to remove it.
 */
namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class SelfCompletionSurveyInfo
    {
        public string ProjectCode { get; set; }
        public string SurveyName { get; set; }
        public int? RespondentId { get; set; }
        public string FileLibraryCrypticFolder { get; set; }
        public string SurveyDescription { get; set; }
        public bool IsClosed { get; set; }
        public bool AllowMultiCompletes { get; set; }
        /// <summary>
        /// Null means no count is given, which differs from an explicit zero.
        /// </summary>
        public int? MaxCompletesCount { get; set; }
        public int LanguageId { get; set; }
        public bool DisallowPauseAndResume { get; set; }
        public int? DiscardSurveyIfNoActionTakenAfterSeconds { get; set; }
        public bool AutoRestartOnCompletedSurvey { get; set; }
        public string CodeRequiredToRemoveSurvey { get; set; }
    }
}
