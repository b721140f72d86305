/*
 * Builds the scheduler's jobs, each with a fixed JobId and a first NextRunTime.
 */
using System;
using CoreLibrary.App;
using CoreLibrary.Scheduler.Job;

namespace CoreLibrary.Scheduler
{
    public static class ScheduledJobInfoFactory
    {
        public static DownloadLocationsJob CreateDownloadLocation()
        {
            // Ten years in the past makes a new recurring job due on the scheduler's next pass;
            // the cleanup and upload factories below use the same start.
            return new DownloadLocationsJob
            {
                JobId = "download_locations",
                NextRunTime = DateTime.Now.AddYears(-10)
            };
        }

        /// <summary>
        /// Packs the script parameters into a one-shot job whose first run comes delayInSeconds
        /// from now. Example: delayInSeconds 120 gives a NextRunTime two minutes after this call.
        /// Every job made here shares the JobId "start_survey".
        /// </summary>
        public static ScriptFunctionStartSurveyJob CreateScriptFunctionStartSurveyJob(string message, 
            int delayInSeconds,
            int minDurationInLocationInSeconds,
            string queryString, 
            int locationId, 
            SurveyLaunchType launchType,
            string surveyId)
        {
            return new ScriptFunctionStartSurveyJob
            {
                JobId = "start_survey",
                Message = message,
                DelayInSeconds = delayInSeconds,
                MinDurationInLocationInSeconds = minDurationInLocationInSeconds,
                QueryString = queryString,
                LocationId = locationId,
                LaunchType = launchType,
                SurveyId = surveyId,
                NextRunTime = DateTime.Now.AddSeconds(delayInSeconds),
            };
        }

        public static CleanUpLocationScriptHistoryJob CreateCleanUpLocationScriptHistoryJob()
        {
            return new CleanUpLocationScriptHistoryJob
            {
                JobId = "location_trigger_script_history_clean_up",
                NextRunTime = DateTime.Now.AddYears(-10)
            };
        }

        public static UploadEventLogsJob CreateUploadEventLogsJob()
        {
            return new UploadEventLogsJob
            {
                JobId = "upload_event_logs",
                NextRunTime = DateTime.Now.AddYears(-10)
            };
        }
    }
}
