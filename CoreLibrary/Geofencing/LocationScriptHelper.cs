/*
 * Starts a location-triggered survey immediately, for both panel and open launches. It checks the
 * minimum-duration rule and loads the location. It then queues a survey launch record with the
 * resolved survey id and trigger source. Finally it either notifies the panelist or tells the
 * portal to start the survey, and returns whether the launch was queued.
 */
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.App.Presenters;
using CoreLibrary.Data;

namespace CoreLibrary.Geofencing
{
    public static class LocationScriptHelper
    {
        #region global script helper methods

        /// <summary>
        /// Start a partial score
        /// </summary>
        /// <param name="locationId">Main location id</param>
        /// <param name="launchType">template or open</param>
        /// <param name="minDurationInLocationInSeconds">Duration user must be in pre-defined location before survey can be prompted</param>
        /// <param name="message">Message to display during survey</param>
        /// <param name="passedSurveyId">overrided surveyId if launch type is open</param>
        /// <param name="queryString">query strings</param>
        public static bool StartSurvey(int locationId, int minDurationInLocationInSeconds, string passedSurveyId, SurveyLaunchType launchType,  string queryString, string message)
        {
            // Durations under 30 seconds skip the database check; longer ones must pass
            // ValidateMinDuration for this location. Example: 20 proceeds directly, while 300
            // proceeds only if ValidateMinDuration(locationId, 300) returns true.
            if (minDurationInLocationInSeconds < LocationScriptConstants.MinStartSurveyValidationInSecond ||
                new LocationTriggerDataManager().ValidateMinDuration(locationId, minDurationInLocationInSeconds))
            {
                //retrieve location from data base
                var locationDm = new LocationDataManager();
                var location = locationDm.GetLocation(locationId);
                if (location == null)
                {
                    EventLogger.AppError(string.Format("Start Survey failed, cannot retrieve location: locationId = {0}", locationId));
                    return false;
                }

                // Open launches use the caller's survey id. Every other launch type uses the
                // survey configured on the location.
                string surveyId = (launchType == SurveyLaunchType.Open) ? passedSurveyId : location.SurveyId;
                var triggerSource = location.IsBeacon ? SurveyInvokeMethod.Beacon : SurveyInvokeMethod.Geofence;

                // The record is written before any notification or message. True is returned once
                // it is written, even if the message is then discarded.
                new SurveyLaunchItemDataManager().Insert(surveyId, queryString, launchType, message, triggerSource); 

                if (PanelMobile.Instance.GetService<IDeviceManager>().IsAppInBackground)
                {
                    PanelMobile.Instance.GetService<INotificationManager>().DisplayNotification(message);
                }
                else
                {
                    MessageHub.Open.SendMessage(MessageFactory.CreateScriptFunctionStartSurvey(), MessageDeliverFailAction.Discard, typeof(PanelPortalWebPresenter));
                    MessageHub.Open.SendMessage(MessageFactory.CreateDismissActivityLog(), MessageDeliverFailAction.Discard, typeof(ActivityLogPresenter));
                }
            }
            else
            {
                ConsoleLogger.Info(string.Format("Start Survey validation failed: locationId = {0}, minDuration = {1}",
                           locationId, minDurationInLocationInSeconds));

                return false;
            }
            return true;
        }
        #endregion
    }
}
