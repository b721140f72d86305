/*
 * Platform contract for registering tracked locations and for starting or stopping beacon
 * scanning, geofences and GPS updates. Each start or stop works either on all locations or on a
 * given list, and the contract also provides a coordinate distance helper and a desired location
 * count.
 */
using System.Collections.Generic;
using CoreLibrary.Data.Model;

namespace CoreLibrary.Geofencing
{
    public interface ILocationManager
    {
        void RegisterLocations();

        void RegisterLocations(List<Location> locations);

		void StartBeacons();
		void StartBeacons(List<Location> beaconLocations);

		void StopBeacons();
		void StopBeacons(List<Location> beaconLocations);

		void StartGeofences();
		void StartGeofences(List<Location> geofenceLocations);

		void StopGeofences();
		void StopGeofences(List<Location> geofenceLocations);

		void StartGpsUpdates();
		void StopGpsUpdates();

        double DistanceBetweenCoordinates(double latitude1, double longitude1, double latitude2, double longitude2);

        int DesiredNumberOfLocations { get; }
    }
}
