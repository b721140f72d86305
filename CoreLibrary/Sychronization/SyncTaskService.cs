/*
 * Runs the SyncTaskRunner on a BackgroundService worker. Callers queue tasks with AddSyncTask,
 * which stores the task and wakes the worker. Each work cycle replays the Ready tasks until the
 * service stops. Start, Stop, StopAndWait and IsRunning forward to the matching base service
 * methods.
 */
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.Sychronization.Task;
using CoreLibrary.Utils;

namespace CoreLibrary.Sychronization
{
    public class SyncTaskService : BackgroundService, ISyncTaskService
    {
        private SyncTaskRunner _syncTaskRunner;

        public bool IsSyncing => _syncTaskRunner.IsSyncing;

        public SyncTaskService()
        {
            _syncTaskRunner = new SyncTaskRunner();
        }

        public void Start()
        {
            StartService();
        }

        public void Stop()
        {
            StopService();
        }

        public void StopAndWait()
        {
            StopAndWaitService();
        }

        public bool IsRunning()
        {
            return IsServiceRunning();
        }

        public int AddSyncTask(BaseSyncTask task)
        {
            // The inherited _lock serializes inserts. WakeupService runs after the row is stored,
            // so the woken worker can find it.
            lock (_lock)
            {
                var id = _syncTaskRunner.AddTaskInfo(task);
                WakeupService();

                return id;
            }
        }

        public SyncDirection GetCurrentDirection()
        {
            return _syncTaskRunner.GetCurrentDirection();
        }

        protected override void ServiceWorkStarted()
        {
        }

        protected override void ProcessWork()
        {

            // Passing IsRunning lets RunAll stop between tasks once the service is stopped.
            _syncTaskRunner.RunAll(() => IsRunning());
        }

        protected override bool HasMoreWork()
        {
            // Reports whether Ready rows remain, such as tasks added during the previous pass.
            return (_syncTaskRunner.HasMoreSync());
        }

        public override string ServiceName
        {
            get { return "SyncTask"; }
        }

        public override int SleepTime
        {
            get { return 15; }
        }
    }
}
