/*
 * Syncs the panel's survey list and removes everything tied to surveys that are no longer
 * assigned. ProcessSync fetches the list, maps each entry to a Survey, and lets
 * SurveyDataManager.UpdateSurveys split the result into deleted and remaining surveys. For each
 * deleted survey it stops monitoring its geofences and beacons, then deletes its locations, its
 * location action and its survey record, in that order. When any survey remains, it sets the
 * locations sync date ten years back so the next locations check sends that old date.
 */
using CoreLibrary.Data.Model;
using Lormenia.Panel.Mobile.Common.Payload;
using CoreLibrary.App;
using CoreLibrary.Geofencing;
using CoreLibrary.Data;
using CoreLibrary.Http;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using Lormenia.Panel.Mobile.Common.Model;
using CoreLibrary.App.Logging;

namespace CoreLibrary.Sychronization.Task
{
    public class DownloadSurveyListTask : BasePanelistSyncTask
    {
        public string PanelId { get; set; }

        public DownloadSurveyListTask()
            : base()
        {
            TaskErrored += OnTaskErrored;
            TaskSkipped += OnTaskSkipped;
        }

        private void OnTaskStarted(object sender, SyncTaskEventArgs args)
        {

        }

        private void OnTaskErrored(object sender, SyncTaskEventArgs args)
        {
            EventLogger.SyncError(sender.ToString(), GetInfoDictionary(), args);
        }

        private void OnTaskSkipped(object sender, SyncTaskEventArgs args)
        {
            var skipReason = args.SkipReason;
        }

        protected override void ProcessSync()
        {
            using (IHttpRequest request = HttpRequestFactory.GetSurveyList(PanelId))
            using (IHttpResponse response = request.GetResponse())
            {
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    throw new PanelMobileSynchronizationException(response.GetErrorMessage("Failed to get surveys"), response.StatusCode);
                }

                //Response
                var locationSurveysSearchPayload = response.ReadAsJson<LocationSurveysSearchPayload>();
                List<MobileLocationSurvey> mobileLocationSurveys = locationSurveysSearchPayload.MobileLocationSurveys;

                List<Survey> surveys = new List<Survey>();
                foreach (MobileLocationSurvey mobileSurvey in mobileLocationSurveys)
                {
                    //surveys
                    surveys.Add(SurveyFromMobileLocationSurvey(mobileSurvey));
                }

                //Delete unassigned survey's locations,location actions,surveys
                List<Survey> deletedSurveys, remainSurveys;
                ILocationManager locationManager = PanelMobile.Instance.GetService<ILocationManager>();
                LocationDataManager locationDataManager = new LocationDataManager();
                LocationActionDataManager locationActionDataManager = new LocationActionDataManager();
                SurveyDataManager surveyDataManager = new SurveyDataManager();

                // UpdateSurveys decides which surveys are deleted and which remain; this method
                // only acts on the two lists it returns.
                surveyDataManager.UpdateSurveys(surveys, out deletedSurveys, out remainSurveys);
                // Each deleted survey goes through stop-then-delete: monitoring is stopped while
                // the locations are still readable, and only then are the rows removed.
                foreach (Survey unassignedSurvey in deletedSurveys)
                {
                    ConsoleLogger.Info("Survey is unassigned: " + unassignedSurvey.SurveyId);
                    // Locations are read before they are deleted because they are needed to stop
                    // monitoring.
                    List<Location> locations = locationDataManager.GetLocations(unassignedSurvey.SurveyId);
                    List<Location> geofenceLocations = new List<Location>();
                    List<Location> beaconLocations = new List<Location>();

                    foreach (Location location in locations)
                    {
                        // IsBeacon sends each location to the beacon list or the geofence list,
                        // because the manager stops the two kinds through separate calls; either
                        // list may be empty.
                        if (location.IsBeacon)
                        {
                            beaconLocations.Add(location);
                        }
                        else
                        {
                            geofenceLocations.Add(location);
                        }
                    }

                    //stop geofences
                    locationManager.StopGeofences(geofenceLocations);
                    //stop beacons
                    locationManager.StopBeacons(beaconLocations);

                    //delete locations
                    locationDataManager.Delete(unassignedSurvey.SurveyId);
                    //delete location actions
                    locationActionDataManager.Delete(unassignedSurvey.SurveyId);
                    //delete survey
                    surveyDataManager.Delete(unassignedSurvey.SurveyId);
                }

                // With at least one remaining survey, the sync date is set to ten years before
                // now, older than the five-year default in CheckLocationsUpdateStatusTask. With no
                // surveys left, the date is untouched.
                if (remainSurveys.Count > 0)
                {
                    //Reset lastUpdateDateTimeOnMobile
                    AppPrefDataManager appPrefDataManager = new AppPrefDataManager();
                    appPrefDataManager.SetPref("appprefkeys_lastlocationssyncdate", Convert.ToString(DateTime.Now.AddYears(-10), CultureInfo.InvariantCulture));
                }

                // The count is of surveys received from the server, not of those that remain.
                EventLogger.AppInfo("[SurveyList] " + surveys.Count + " synced");
            }
        }

        /// <summary>
        /// Public mapper that copies only SurveyId and SurveyUrl.
        /// </summary>
        public Survey SurveyFromMobileLocationSurvey(MobileLocationSurvey mobileSurvey)
        {
            return new Survey
            {
                SurveyId = mobileSurvey.SurveyId,
                SurveyUrl = mobileSurvey.SurveyUrl
            };
        }

    }
}
