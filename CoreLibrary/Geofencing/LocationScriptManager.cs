/*
 * Runs a location's enter or exit script on one Jint engine that it shares with a
 * LocationScriptContainer. Each trigger first binds its location data into the container and then
 * executes the matching script. Any script failure is logged against the location and is not
 * rethrown.
 */
using System;
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using CoreLibrary.Sychronization;
using Jint;

namespace CoreLibrary.Geofencing
{
    public class LocationScriptManager : ILocationScriptManager
    {
        private LocationScriptContainer _scriptContainer;
        private Engine _jint;
        
        public LocationScriptManager()
        {
            _jint = new Engine();
            // The container registers its native functions on this same engine, so every script
            // run here can call them.
            _scriptContainer = new LocationScriptContainer(_jint);
        }

        /// <summary>
        /// Handles when location is entered
        /// </summary>
        /// <param name="locationData"></param>
        public void OnEnter(LocationDataContainer locationData)
        {
            // This must run before Execute, because the script functions read the trigger data
            // bound here.
            _scriptContainer.SetLocationData(locationData);
            try
            {
                _jint.Execute(locationData.LocationAction.OnEnterScript);
            }
            catch (Exception e)
            {
                EventLogger.AppError("OnEnter script error", locationData.Location, e);
            }
        }

        /// <summary>
        /// Handles when location is exited
        /// </summary>
        /// <param name="locationData"></param>
        public void OnExit(LocationDataContainer locationData)
        {
            _scriptContainer.SetLocationData(locationData);
            try
            {
                _jint.Execute(locationData.LocationAction.OnExitScript);
            }
            catch (Exception e)
            {
                EventLogger.AppError("OnExit script error", locationData.Location, e);
            }
        }

        
    }
}
