/*
 * One-shot job that starts a survey for a location through LocationScriptHelper once its run time
 * comes. Its properties make up the serialized job content, so they must stay public and settable
 * to survive the JSON round trip.
 */
using System;
using CoreLibrary.App;
using CoreLibrary.Geofencing;

namespace CoreLibrary.Scheduler.Job
{
    public class ScriptFunctionStartSurveyJob : BaseScheduledJob
    {
        public string Message { get; set; }
        public int DelayInSeconds { get; set; }
        public int LocationId { get; set; }
        public int MinDurationInLocationInSeconds { get; set; }
        public string QueryString { get; set; }

        public string SurveyId { get; set; }
        public SurveyLaunchType LaunchType { get; set; }

        public ScriptFunctionStartSurveyJob()
        {
            //nothing special to do, property has default constructor
        }

        /// <summary>
        /// Not recurring, so the scheduler deletes it after its single run.
        /// </summary>
        public override bool IsRecurring => false;

        protected override void JobStarted()
        {
        }

        protected override void JobEnded()
        {
        }

        /// <summary>
        /// Nothing is rescheduled on failure; as a one-shot job it is removed after this pass
        /// either way.
        /// </summary>
        protected override void JobErrored(Exception failedException)
        {
        }

        protected override bool CheckProcess()
        {
            return true;
        }

        protected override void ProcessJob()
        {
            LocationScriptHelper.StartSurvey(LocationId, 
                MinDurationInLocationInSeconds, 
                SurveyId, 
                LaunchType, 
                QueryString, 
                Message);
        }
    }
}
