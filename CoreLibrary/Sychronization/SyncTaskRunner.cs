/*
 * Stores sync tasks as serialized rows and replays them later. AddTaskInfo saves a task as a Ready
 * row. RunAll loads the Ready rows, rebuilds each task, checks connectivity and the task's
 * connection filter, then runs or skips the task. Event handlers attached during deserialization
 * write status changes back to the store, so a row moves through InQueue and Progress to Finished
 * or Errored. The volatile fields let other threads read, without locking, whether a pass is
 * running and which direction it has.
 */
using System;
using CoreLibrary.App;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using CoreLibrary.Sychronization.Task;
using CoreLibrary.Utils;
using SyncTaskInfo = CoreLibrary.Data.Model.SyncTaskInfo;

namespace CoreLibrary.Sychronization
{
    public class SyncTaskRunner
    {
        private readonly SyncTaskInfoDataManager _syncInfoDataManager;
        /// <summary>
        /// Set when a task actually runs in RunAll and cleared at the end of that pass. Tasks that
        /// are only skipped or unmapped never set it.
        /// </summary>
        private volatile bool _isSyncing;
        private volatile SyncDirection _currentSyncDirection;

        public bool IsSyncing => _isSyncing;


        public SyncDirection GetCurrentDirection()
        {
            return _currentSyncDirection;
        }

        public SyncTaskRunner()
        {
            _syncInfoDataManager = new SyncTaskInfoDataManager();

            _isSyncing = false;
        }

        /// <summary>
        /// Returns the id the data manager assigns. TaskQueued handlers fire before the row exists,
        /// so their event args carry whatever InfoId the task already holds, which is 0 for a new
        /// object.
        /// </summary>
        public int AddTaskInfo(BaseSyncTask task)
        {
            task.NotifyQueueAdded();

            // Content is the Json.NET form of the task's public state, so only serializable
            // members survive the round trip; event subscriptions are not part of it.
            var info = new SyncTaskInfo
            {
                Status = SyncTaskStatus.Ready,
                Type = SyncTaskTypeMapper.GetTaskType(task.GetType()),
                Content = SyncTaskSerializer.Serialize(task),
            };

            return _syncInfoDataManager.InsertSyncTaskInfo(info);
        }

        public void RunAll(Func<bool> isRunning)
        {
            // The Ready rows are read once at the start. Tasks added while the loop runs wait for
            // a later pass, which HasMoreSync lets the service detect.
            var all = _syncInfoDataManager.GetSyncTaskInfos(SyncTaskStatus.Ready);

            var connectionStatus = PanelMobile.Instance.GetService<IDeviceManager>().ConnectionStatus;
            var on = connectionStatus.IsOnline;
            int i;
            for (i = 0; i < all.Count; i++)
            {
                // The stop check runs before each task, so stopping the service lets the current
                // task finish but starts no new one.
                if (!isRunning())
                    break;

                // Connectivity is read again for each task, because it can change during a long
                // pass.
                on = PanelMobile.Instance.GetService<IDeviceManager>().ConnectionStatus.IsOnline;

                SyncTaskInfo row = all[i];
                BaseSyncTask task = DeserializeSyncTask(row);
                // A row whose type has no registered class is marked Finished so that it is not
                // picked up again.
                if (task == null)
                {
                    _syncInfoDataManager.UpdateSyncTaskInfoStatus(row.Id, SyncTaskStatus.Finished);
                    continue;
                }

                // SkipSync raises TaskSkipped, and its handler marks the row Finished, so a task
                // skipped for lack of connection is not retried from this row.
                if (!on || !ApplyConnectionFilter(task))
                {
                    task.SkipSync(SyncSkipReason.NoConnection);
                    continue;
                }


                if (!_isSyncing)
                {
                    _isSyncing = true;
                }

                // The direction comes from the type definition of the row, so each class-mapped
                // type needs an entry in the definition map.
                var syncDef = SyncTaskTypeMapper.GetSyncTypeDef(row.Type);
                _currentSyncDirection = syncDef.Direction;

                // RunSync is virtual so a subclass can change how a task runs. The base version
                // calls Sync, which catches exceptions from ProcessSync, so one failing task does
                // not end the loop.
                RunSync(task);
            }

            // The store is cleared only when at least one task ran in this pass. A pass that only
            // skipped or dropped tasks leaves the rows in place.
            if (_isSyncing)
            {
                _syncInfoDataManager.ClearSyncTaskInfo();
                _isSyncing = false;
            }
        }

        public bool HasMoreSync()
        {
            return _syncInfoDataManager.HasSyncTask(SyncTaskStatus.Ready);
        }

        protected virtual void RunSync(BaseSyncTask task)
        {
            task.Sync();
        }

        /// <summary>
        /// Returns false only when the task requires GPRS or Wifi and the current connection is
        /// another type. With filter None any online connection passes; for example, a WifiOnly
        /// task on GPRS is skipped.
        /// </summary>
        private bool ApplyConnectionFilter(BaseSyncTask task)
        {
            var connectionStatus = PanelMobile.Instance.GetService<IDeviceManager>().ConnectionStatus;
            var filter = task.ConnectionFilter;

            if (filter == SyncConnectionFilter.GprsOnly)
            {
                if (connectionStatus.ConnectionType != ConnectionType.GPRS)
                {
                    return false;
                }
            }
            else if (filter == SyncConnectionFilter.WifiOnly)
            {
                if (connectionStatus.ConnectionType != ConnectionType.Wifi)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null when the row's type has no class mapping. Otherwise it restores the task,
        /// copies the row id into InfoId so events name the right row, and marks the row InQueue.
        /// It attaches the status handlers before returning, so they are in place when RunAll calls
        /// Sync or SkipSync.
        /// </summary>
        private BaseSyncTask DeserializeSyncTask(SyncTaskInfo info)
        {
            var type = SyncTaskTypeMapper.GetClassType(info.Type);
            if (type == null)
                return null;

            var task = (BaseSyncTask)SyncTaskSerializer.Deserialize(info.Content, type);

            task.InfoId = info.Id;

            _syncInfoDataManager.UpdateSyncTaskInfoStatus(task.InfoId, SyncTaskStatus.InQueue);

            task.TaskStarted += (sender, args) =>
            {
                _syncInfoDataManager.UpdateSyncTaskInfoStatus(args.InfoId, SyncTaskStatus.Progress);
            };

            task.TaskErrored += (sender, args) =>
            {
                _syncInfoDataManager.UpdateSyncTaskInfoStatus(args.InfoId, SyncTaskStatus.Errored);
            };

            task.TaskEnded += (sender, args) =>
            {
                _syncInfoDataManager.UpdateSyncTaskInfoStatus(args.InfoId, SyncTaskStatus.Finished);
            };

            task.TaskSkipped += (sender, args) =>
            {
                _syncInfoDataManager.UpdateSyncTaskInfoStatus(args.InfoId, SyncTaskStatus.Finished);
            };

            return task;
        }
    }
}
