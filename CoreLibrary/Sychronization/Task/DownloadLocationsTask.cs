/*
 * Downloads the panel's locations within 100 km of the device's last stored position and hands
 * them to the location manager. ProcessSync reads latitude and longitude from preferences and
 * throws if either is missing. It then requests locations around that point, drops beacon entries
 * whose UUID is not 36 characters, converts the rest and registers them with ILocationManager.
 * Afterwards it stores the search position as the last download position. Any status other than
 * 200 throws before anything is registered or stored.
 */
using Lormenia.Panel.Mobile.Common.Payload;
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using CoreLibrary.Geofencing;
using CoreLibrary.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Lormenia.Panel.Mobile.Common.Model;

namespace CoreLibrary.Sychronization.Task
{
    public class DownloadLocationsTask : BasePanelistSyncTask
    {
        public string PanelId { get; set; }

        public DownloadLocationsTask()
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
            AppPrefDataManager apm = new AppPrefDataManager();

            //Location

            AppPref searchLatitudePref, searchLongitudePref;
            searchLatitudePref = apm.GetPref("appprefkeys_currentlatitude");
            searchLongitudePref = apm.GetPref("appprefkeys_currentlongitude");

            // Both coordinates must exist. The check comes before the request, so no network call
            // is made without a position.
            if (searchLatitudePref == null || searchLongitudePref == null)
            {
                throw new PanelMobileSynchronizationException("Failed to get current latitude, longitude of device");
            }
            double searchLatitude = searchLatitudePref.GetDouble();
            double searchLongitude = searchLongitudePref.GetDouble();
            // The radius is in metres: 100 * 1000 = 100000 m.
            int searchRadius = 100 * 1000; // 100kilometer

            using (IHttpRequest request = HttpRequestFactory.GetLocations(PanelId, searchLatitude, searchLongitude, searchRadius))
            using (IHttpResponse response = request.GetResponse())
            {
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    throw new PanelMobileSynchronizationException(response.GetErrorMessage("Failed to get locations"), response.StatusCode);
                }
                //Response
                var locationsSearchPayload = response.ReadAsJson<LocationsSearchPayload>();
                List<MobileLocation> mobileLocations = locationsSearchPayload.MobileLocations;

                List<Location> locations = new List<Location>();

                foreach (MobileLocation mobileLocation in mobileLocations)
                {
                    // An empty UUID passes, so those entries are kept. A non-empty UUID must be 36
                    // characters, the length of the standard hyphenated 8-4-4-4-12 form; otherwise
                    // the entry is logged with its label and id and skipped.
                    if (!string.IsNullOrEmpty(mobileLocation.Uuid) && mobileLocation.Uuid.Length != 36)
                    {
                        ConsoleLogger.Info(string.Format("Beacon location ({0}) with invalid UUID downloaded and ignored, locationId = {1}", mobileLocation.Label, mobileLocation.LocId));
                        continue;
                    }
                    //location
                    locations.Add(LocationFromMobileLocation(mobileLocation));
                }

                // Registration happens once, after every entry is converted, and receives only the
                // filtered list; an empty list is still passed.
                PanelMobile.Instance.GetService<ILocationManager>().RegisterLocations(locations);
                EventLogger.AppInfo(string.Format("[Locations] {0} synced, lat: {1}, lng: {2}", locations.Count, searchLatitude, searchLongitude));
            }
            // The last download position is written only after a 200 response and a registration
            // call that returned without throwing.
            apm.SetPref("appprefkeys_lastlocationsdownloadlatitude", searchLatitude);
            apm.SetPref("appprefkeys_lastlocationsdownloadlongitude", searchLongitude);
        }

        /// <summary>
        /// Copies the fields one to one. LocId goes to LocationId while Id goes to Identifier.
        /// Uuid, Major and Minor go to the UUID and beacon fields.
        /// </summary>
        private Location LocationFromMobileLocation(MobileLocation mobileLocation)
        {
            return new Location()
            {
                LocationId = mobileLocation.LocId,
                LocationListId = mobileLocation.ListId,
                Label = mobileLocation.Label,
                Address = mobileLocation.Address,
                Latitude = mobileLocation.Lat,
                Longitude = mobileLocation.Lng,
                Radius = mobileLocation.Radius,
                UUID = mobileLocation.Uuid,
                SurveyId = mobileLocation.SurveyId,
                BeaconMajor = mobileLocation.Major,
                BeaconMinor = mobileLocation.Minor,
                Identifier = mobileLocation.Id
            };
        }
    }
}
