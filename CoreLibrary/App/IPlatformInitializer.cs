/*
 * Platform setup hooks: root path, service startup, registration of built-in scheduled jobs, and
 * copying bundled assets to disk.
 */
namespace CoreLibrary.App
{
    public interface IPlatformInitializer
    {
        string GetRoot();

		void InitializeServices(); 

        void RegisterSystemScheduledJobs();

		void CopyAssetToPath(string assetName, string destinationFolder, string newFilename = null);
    }
}
