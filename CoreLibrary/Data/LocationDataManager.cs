/*
 * Reads and writes Location rows in the core database and picks the locations nearest the device.
 * Each public method without a connection argument wraps an overload that takes a connection
 * inside Perform, so those overloads can be combined under one lock and one connection. To find
 * the nearest locations, it reads the current coordinates from app prefs, narrows a square
 * latitude and longitude box around them until the count is close to the configured limit, then
 * sorts by distance and keeps the limit. The beacon and geofence lists are both filtered out of
 * that nearest set.
 */
using System.Collections.Generic;
using CoreLibrary.Data.Model;
using System;
using System.Linq;
using SQLite;
using CoreLibrary.App;
using CoreLibrary.Geofencing;

namespace CoreLibrary.Data
{
    public class LocationDataManager : CoreDatabaseManager
    {
        public void SetLocation(Location location)
        {
            Perform(connection => InsertOrUpdateLocation(connection, location));
        }

        public void InsertOrUpdateLocation(SQLiteConnection connection, Location location)
        {
            // Decides between update and insert by whether a row with the same LocationId already
            // exists.
            if(connection.Table<Location>().Any(p => p.LocationId == location.LocationId))
                connection.Update(location);
            else
                connection.Insert(location);
        }

        public Location GetLocation(int locationId)
        {            
            Location result = null;
            Perform(connection =>
            {
               // Returns null when no row has the id. The Any and First calls run as two separate
               // queries on the same connection.
               if(connection.Table<Location>().Any(l => l.LocationId == locationId))
                  result = connection.Table<Location>().First(l => l.LocationId == locationId);
            });
            return result;
        }

        public List<Location> GetLocations()
        {
            var locations = new List<Location>();
            Perform(connection =>
            {
               locations = GetLocations(connection);               
            });
            return locations;
        }

        public List<Location> GetLocations(string surveyId)
        {
            var locations = new List<Location>();
            Perform(connection =>
            {
               locations = GetLocations(connection, surveyId);
            });
            return locations;
        }

        public List<Location> GetLocations(SQLiteConnection connection, string surveyId)
        {
            // Uses Equals on SurveyId, so rows are matched only by an exact, case-sensitive survey
            // id.
            return connection.Table<Location>().Where(l => l.SurveyId.Equals(surveyId)).ToList();
        }

        public List<Location> GetLocations(SQLiteConnection connection)
        {
            return connection.Table<Location>().ToList();
        }

        public List<string> GetLocationSurveyIds()
        {
            var surveyIds = new List<string>();            
            Perform(connection =>
            {               
                // Loads every location and keeps each SurveyId once.
                surveyIds = GetLocations(connection).Select(loc => loc.SurveyId).Distinct().ToList();
            });
            
            return surveyIds;
        }

        public List<Location> GetNearestLocations()
        {
            List<Location> result = null;
            Perform(connection =>
            {
               result = GetNearestLocations(connection);
            });
            return result;
        }

        public List<Location> GetNearestLocations(SQLiteConnection connection)
        {
            // The location count limit and the distance function both come from the location
            // manager service, and the coordinates come from app prefs under their two key names,
            // with 0 passed as the default.
            var locationManager = PanelMobile.Instance.GetService<ILocationManager>();
            var appPrefDataManager = new AppPrefDataManager();

            var currentLatitude = appPrefDataManager.GetPrefDouble(connection, "appprefkeys_currentlatitude", 0D);
            var currentLongitude = appPrefDataManager.GetPrefDouble(connection, "appprefkeys_currentlongitude", 0D);
            var numLocations = locationManager.DesiredNumberOfLocations;
            var locations = GetCurrentParitionedLocations(connection, currentLatitude, currentLongitude, numLocations);

            // Sorting happens only when the partitioning returned more rows than the limit.
            // Otherwise the rows come back in query order, unsorted.
            if (locations.Count > numLocations)
            {
                var locationMap = new List<LocationMapItem>();
                foreach(var loc in locations)
                {
                    locationMap.Add(new LocationMapItem() {
                        Distance = locationManager.DistanceBetweenCoordinates(
                            currentLatitude, 
                            currentLongitude, 
                            loc.Latitude, 
                            loc.Longitude), 
                        Location = loc 
                    });
                }

                //sort the locations by closest distance to current location
                locationMap.Sort((s1, s2) =>
                {
                    return s1.Distance.CompareTo(s2.Distance);
                });

                //return the closests numLocations number of locations
                var results = new List<Location>();
                // Safe to index up to numLocations because this branch runs only when the list
                // holds more than numLocations items.
                for (var i = 0; i < numLocations; i++)
                {
                    results.Add(locationMap[i].Location);
                }
                return results;
            }
            else
            {
                //return all locations
                return locations;
            }
        }

        /// <summary>
        /// Finds a box that holds about numLocations rows. It starts at 90 degrees on each side of
        /// the current point and halves the box while it holds more. When a halving leaves too few
        /// rows, it doubles back to the previous size and returns that larger set. For example,
        /// with a limit of 3: 90 degrees holds 10, 45 holds 5 and 22.5 holds 2, so it returns the 5
        /// rows at 45 degrees and the caller keeps the nearest 3.
        /// </summary>
        private List<Location> GetCurrentParitionedLocations(SQLiteConnection connection, double currentLatitude, double currentLongitude, int numLocations)
        {
            var locations = connection.Table<Location>();
            // With the limit or fewer rows in the table there is nothing to narrow, so every row
            // is returned.
            if (locations.Count() <= numLocations)
            {
                return locations.ToList();
            }

            var degreesDefiningRegionAroundCoordinates = 90D;
            while (true)
            {
                locations = GetPartionedLocationQuery(connection, currentLatitude, currentLongitude, degreesDefiningRegionAroundCoordinates);
                if (locations.Count() == numLocations)
                {
                    //early exit
                    return locations.ToList();
                }
                if (locations.Count() < numLocations)
                {
                    degreesDefiningRegionAroundCoordinates *= 2;
                    locations = GetPartionedLocationQuery(connection, currentLatitude, currentLongitude, degreesDefiningRegionAroundCoordinates);
                    return locations.ToList();
                }
                // The halving stops once the box is below 0.002 degrees. Starting from 90, that is
                // after sixteen halvings at about 0.00137 degrees, which returns whatever the box
                // still holds even if that is over the limit.
                if (degreesDefiningRegionAroundCoordinates < 0.002)
                {
                    //stop halving at small enough areas
                    return locations.ToList();
                }
                degreesDefiningRegionAroundCoordinates /= 2;
            }
        }

        /// <summary>
        /// Builds a box query around the point. Latitude is not wrapped, so a box past a pole
        /// simply includes everything up to it. Longitude that runs past plus or minus 180 adds a
        /// second band on the other side.
        /// </summary>
        private TableQuery<Location> GetPartionedLocationQuery(SQLiteConnection connection, double currentLatitude, double currentLongitude, double degreesDefiningRegionAroundCoordinates)
        {
            var upperLatitudeBoundary = currentLatitude + degreesDefiningRegionAroundCoordinates;
            var lowerLatitudeBoundary = currentLatitude - degreesDefiningRegionAroundCoordinates;

            // When neither side wraps, the second band stays at 0 to 0. Because the comparisons
            // are strict, that band matches no row.
            var upperLongitudeBoundary2 = 0D;
            var lowerLongitudeBoundary2 = 0D;

            var upperLongitudeBoundary = currentLongitude + degreesDefiningRegionAroundCoordinates;

            //if we pass 180 degrees to the right, go back to negative since it all wraps
            if (upperLongitudeBoundary > 180)
            {
                // For example, at longitude 170 with 20 degrees, the upper edge 190 becomes -170,
                // so the second band covers -180 to -170.
                upperLongitudeBoundary2 = upperLongitudeBoundary - 360;
                lowerLongitudeBoundary2 = -180;
            }

            var lowerLongitudeBoundary = currentLongitude - degreesDefiningRegionAroundCoordinates;

            //if we pass 180 degrees to the left, go back to positive values since it all wraps
            if (lowerLongitudeBoundary < -180)
            {
                lowerLongitudeBoundary2 = lowerLongitudeBoundary + 360;
                upperLongitudeBoundary2 = 180;
            }

            return connection.Table<Location>().Where(
                    loc => ((loc.Latitude < upperLatitudeBoundary && loc.Latitude > lowerLatitudeBoundary) && //get the latitudes
                        ((loc.Longitude < upperLongitudeBoundary && loc.Longitude > lowerLongitudeBoundary) ||
                        (loc.Longitude < upperLongitudeBoundary2 && loc.Longitude > lowerLongitudeBoundary2))) //get the longitudes
                );
        }


        /// <summary>
        /// Replaces the whole table. The delete and the inserts run on one connection under one
        /// lock.
        /// </summary>
        public void ResetLocations(List<Location> locations)
        {
            Perform(connection =>
            {
                connection.DeleteAll<Location>();
                connection.InsertAll(locations);
            });
        }

        public void Delete(string surveyId)
        {
            Perform(connection =>
            {
                var locationsToDelete = GetLocations(connection, surveyId);
                foreach (var loc in locationsToDelete)
                {
                    // Removes each matching row by its LocationId key.
                    connection.Delete<Location>(loc.LocationId);
                }
            });
        }

        public List<Location> GetBeaconLocations()
        {
            var beaconLocationReturn = new List<Location>();
            Perform (connection =>
            {
                var nearestLocations = GetNearestLocations(connection);
                // Only beacons among the nearest locations are returned, so beacons outside the
                // nearest set are left out.
                beaconLocationReturn = nearestLocations.Where(l => l.IsBeacon).ToList();
            });
            return beaconLocationReturn;
        }

        private List<Location> GetBeaconLocations(SQLiteConnection connection)
        {
            // Treats a row as a beacon by having a non-null, non-empty UUID and checks the whole
            // table, not just the nearest set.
            return connection.Table<Location>().Where(l => l.UUID != null && l.UUID.Equals("") == false).ToList();
        }

        public List<Location> GetGeofenceLocations()
        {
            var geofenceLocationReturn = new List<Location>();
            Perform (connection =>
            {
                var nearestLocations = GetNearestLocations(connection);
                // Returns the rows of the nearest set that the IsBeacon flag does not mark.
                // Together with GetBeaconLocations, this covers that whole set.
                geofenceLocationReturn = nearestLocations.Where(l => l.IsBeacon == false).ToList();
            });
            return geofenceLocationReturn;
        }

        public bool CheckBeaconLocationExists()
        {
            var exists = false;
            Perform(connection => exists = GetBeaconLocations(connection).Count > 0);
            return exists;
        }

        /// <summary>
        /// Pairs a location with its computed distance so the list can be sorted by distance.
        /// </summary>
        private class LocationMapItem
        {
            public Location Location { get; set; }
            public double Distance { get; set; }
        }
    }
}
