/*
 * Sync task runner: start and stop it, add tasks with an int returned for each, and check whether
 * it is running or syncing and in which direction.
 */
using CoreLibrary.App;
using CoreLibrary.Sychronization.Task;

namespace CoreLibrary.Sychronization
{
    public interface ISyncTaskService
    {
        bool IsSyncing { get; }

        void Start();

        void Stop();

        void StopAndWait();

        bool IsRunning();

        int AddSyncTask(BaseSyncTask task);

        SyncDirection GetCurrentDirection();
    }
}
