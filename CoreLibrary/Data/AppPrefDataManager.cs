/*
 * Specializes the generic preference manager for AppPref records stored in the core database.
 */
namespace CoreLibrary.Data
{
    using CoreLibrary.Data;
    using CoreLibrary.Data.Model;

    public class AppPrefDataManager 
        : BasePrefDataManager<CoreDatabaseManager, AppPref>
    {
    }
}
