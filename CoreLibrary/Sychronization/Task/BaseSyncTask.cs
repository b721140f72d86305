/*
 * Base class for one unit of sync work. Subclasses implement ProcessSync and may override
 * CheckProcess and ConnectionFilter. Sync and SkipSync wrap that work in lifecycle events that
 * carry InfoId to subscribers such as SyncTaskRunner. Sync raises TaskStarted, runs the work if
 * CheckProcess allows it, then raises TaskEnded; an exception raises TaskErrored instead of
 * propagating. The info dictionary is reset with the class name at the start of each Sync or
 * SkipSync.
 */
using System;
using System.Collections.Generic;
using CoreLibrary.App.Logging;
using CoreLibrary.App;

namespace CoreLibrary.Sychronization.Task
{
    public abstract class BaseSyncTask
    {
        protected abstract void ProcessSync();

        public event SyncTaskEventHandler TaskQueued;
        public event SyncTaskEventHandler TaskStarted;
        public event SyncTaskEventHandler TaskErrored;
        public event SyncTaskEventHandler TaskEnded;
        public event SyncTaskEventHandler TaskSkipped;
        public int InfoId { get; set; }
        public virtual SyncConnectionFilter ConnectionFilter { get { return SyncConnectionFilter.None; } }

        /// <summary>
        /// Diagnostic values for the current run; subclasses add entries with AddInfo and read them
        /// with GetInfoDictionary.
        /// </summary>
        private Dictionary<string, object> _infoDictionary = new Dictionary<string, object>() ;

        public BaseSyncTask()
        {

        }

        public void NotifyQueueAdded()
        {
            if (TaskQueued != null)
            {
                TaskQueued(this, new SyncTaskEventArgs { InfoId = InfoId});
            }
        }
        
        /// <summary>
        /// Exceptions from TaskStarted or TaskEnded handlers are caught as well and reported
        /// through TaskErrored. A row can therefore end Errored after Progress even when
        /// ProcessSync succeeded.
        /// </summary>
        public void Sync()
        {
            try
            {
                CreateInfoDictionary();

                if (TaskStarted != null)
                {
                    TaskStarted(this, new SyncTaskEventArgs { InfoId = InfoId });
                }

                // When CheckProcess returns false, ProcessSync is skipped but TaskEnded still
                // fires, so the runner marks the row Finished.
                if (CheckProcess())
                    ProcessSync();

                if (TaskEnded != null)
                {
                    TaskEnded(this, new SyncTaskEventArgs { InfoId = InfoId });
                }
            }
            catch (Exception e)
            {
                try
                {
                    if (TaskErrored != null)
                    {
                        // An AggregateException, such as the one the blocking Result in
                        // DefaultHttpRequest produces, is replaced by its first inner exception so
                        // handlers see the underlying error.
                        TaskErrored(this, new SyncTaskEventArgs { InfoId = InfoId, FailedExcpetion = e is AggregateException ? e.InnerException : e });
                    }
                }
                catch (Exception ex)
                {
                    // A failing error handler is logged and swallowed, so no exception leaves Sync
                    // from here.
                    EventLogger.AppError("Task error handling failed", ex, false);
                }
            }
        }

        protected virtual bool CheckProcess()
        {
            return true;
        }

        /// <summary>
        /// Does not run ProcessSync. It only resets the info dictionary and raises TaskSkipped with
        /// the reason.
        /// </summary>
        public void SkipSync(SyncSkipReason reason)
        {
            CreateInfoDictionary();

            if (TaskSkipped != null)
            {
                TaskSkipped(this, new SyncTaskEventArgs { InfoId = InfoId, SkipReason = reason });
            }
        }

        protected void AddInfo(string key, object value)
        {
            _infoDictionary[key] = value;
        }

        protected Dictionary<string, object> GetInfoDictionary()
        {
            return _infoDictionary;
        }

        private void CreateInfoDictionary()
        {
           // Creates a new dictionary instead of clearing the old one, so a dictionary that
           // GetInfoDictionary returned earlier keeps the previous run's entries.
           _infoDictionary = new Dictionary<string, object> { { "SyncTaskType", this.GetType().Name } };
        }
    }
}
