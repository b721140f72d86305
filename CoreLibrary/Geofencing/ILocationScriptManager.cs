/*
 * Receives enter and exit events for a location, each carried in a LocationDataContainer.
 */
namespace CoreLibrary.Geofencing
{
    public interface ILocationScriptManager
    {
        void OnEnter(LocationDataContainer locationData);

        void OnExit(LocationDataContainer locationData);
    }
}
