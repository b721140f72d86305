/*
 * Binds the preference store to the ScriptPref table through CoreDatabaseManager.
 */
using CoreLibrary.Data.Model;

namespace CoreLibrary.Data
{
    public class ScriptPrefDataManager : BasePrefDataManager<CoreDatabaseManager, ScriptPref>
    {
    }
}
