/*
 * Base for sync tasks that need a panelist. CheckProcess refuses to run, and logs why, when
 * PanelistManager reports sync as unavailable; otherwise it defers to the base checks.
 */
using CoreLibrary.App;
using CoreLibrary.App.Configs;
using CoreLibrary.App.Logging;

namespace CoreLibrary.Sychronization.Task
{
    public abstract class BasePanelistSyncTask : BaseSyncTask
    {
        protected override bool CheckProcess()
        {
            // check for panelist info availability.
            if (!PanelMobile.Instance.GetService<PanelistManager>().CheckSyncAvailable())
            {
                LogSyncNotAvailable();
                return false;
            }
            else
            {
                return base.CheckProcess();
            }
        }

        /// <summary>
        /// Virtual so subclasses can replace the skip message.
        /// </summary>
        protected virtual void LogSyncNotAvailable()
        {
            ConsoleLogger.Info("Skipped " + GetType().Name + ". Because user is not logged in or Authentication ticket is not available");
        }
    }
}
