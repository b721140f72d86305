/*
 * Binds the preference store to the DevicePref table through DeviceDatabaseManager.
 */
using CoreLibrary.Data.Model;

namespace CoreLibrary.Data
{
    public class DevicePrefDataManager : BasePrefDataManager<DeviceDatabaseManager, DevicePref>
    {
    }
}
