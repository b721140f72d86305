/*
 * Singleton registry that links task classes to SyncTaskType values, and each type to a definition
 * holding its sync direction. SyncTaskRunner uses it three ways: class to type when storing a
 * task, type to class when rebuilding a task from a row, and type to definition for the direction
 * it reports while running. Add, Override and Reset change the class map; the definition map only
 * ever holds the entries InitializeTypeMap writes.
 */
using System;
using System.Collections.Generic;
using CoreLibrary.App;
using System.Linq;
using CoreLibrary.Sychronization.Task;

namespace CoreLibrary.Sychronization
{
    public class SyncTaskTypeMapper
    {
        private readonly Dictionary<Type, SyncTaskType> _syncTypeMap;
        private readonly Dictionary<SyncTaskType, SyncTaskDef> _syncTaskDefMap;

        /// <summary>
        /// Created by the Mapper property on first access.
        /// </summary>
        private static SyncTaskTypeMapper _instance;

        private SyncTaskTypeMapper()
        {
            _syncTypeMap = new Dictionary<Type, SyncTaskType>();
            _syncTaskDefMap = new Dictionary<SyncTaskType, SyncTaskDef>();

            InitializeTypeMap();
        }

        private void InitializeTypeMap()
        {
            _syncTypeMap[typeof(RegisterDeviceTask)] = SyncTaskType.RegisterDevice;
            _syncTypeMap[typeof(ActivationTask)] = SyncTaskType.Activation;
            _syncTypeMap[typeof(LoginTask)] = SyncTaskType.Login;
            _syncTypeMap[typeof(UploadPanelistInfoTask)] = SyncTaskType.PanelistInfo;
            _syncTypeMap[typeof(UploadEventLogsTask)] = SyncTaskType.UploadEventLogs;
            _syncTypeMap[typeof(DownloadLocationsAndActionsTask)] = SyncTaskType.GetLocationsAndActions;
            _syncTypeMap[typeof(DownloadLocationsTask)] = SyncTaskType.GetLocations;

            _syncTaskDefMap[SyncTaskType.RegisterDevice] = SyncTaskDef.Create(SyncTaskType.RegisterDevice, SyncDirection.Sending);
            _syncTaskDefMap[SyncTaskType.Activation] = SyncTaskDef.Create(SyncTaskType.Activation, SyncDirection.Receiving);
            _syncTaskDefMap[SyncTaskType.Login] = SyncTaskDef.Create(SyncTaskType.Login, SyncDirection.Sending);
            _syncTaskDefMap[SyncTaskType.PanelistInfo] = SyncTaskDef.Create(SyncTaskType.PanelistInfo, SyncDirection.Sending);
            _syncTaskDefMap[SyncTaskType.UploadEventLogs] = SyncTaskDef.Create(SyncTaskType.UploadEventLogs, SyncDirection.Sending);
            _syncTaskDefMap[SyncTaskType.GetLocationsAndActions] = SyncTaskDef.Create(SyncTaskType.GetLocationsAndActions, SyncDirection.Receiving);
            _syncTaskDefMap[SyncTaskType.GetLocations] = SyncTaskDef.Create(SyncTaskType.GetLocations, SyncDirection.Receiving);
        }

        /// <summary>
        /// Returns null for a type with no definition, including Unknown.
        /// </summary>
        private SyncTaskDef GetSyncTaskDef(SyncTaskType type)
        {
            if (_syncTaskDefMap.ContainsKey(type))
            {
                return _syncTaskDefMap[type];
            }
            return null;
        }

        /// <summary>
        /// A class that is not mapped yields SyncTaskType.Unknown instead of throwing, so
        /// AddTaskInfo stores such a task with type Unknown.
        /// </summary>
        private SyncTaskType GetSyncTaskType(Type type)
        {
            if (_syncTypeMap.ContainsKey(type))
            {
                return _syncTypeMap[type];
            }
            return SyncTaskType.Unknown;
        }

        /// <summary>
        /// This reverse lookup scans the class map. If several classes share a task type, First
        /// returns whichever one the dictionary enumerates first.
        /// </summary>
        private Type GetSyncClassType(SyncTaskType type)
        {
            if (_syncTypeMap.ContainsValue(type))
            {
                return _syncTypeMap.First(t => t.Value == type).Key;
            }
            return null;
        }

        /// <summary>
        /// Any other class already mapped to the same task type is kept, which can leave two
        /// classes for one type.
        /// </summary>
        public void Add(Type classType, SyncTaskType taskType)
        {
            _syncTypeMap[classType] = taskType;
        }

        /// <summary>
        /// Removes the first class found for the task type before adding the new one. With a single
        /// prior mapping the new class replaces it; for example, overriding Login with a subclass
        /// makes stored Login rows rebuild as that subclass.
        /// </summary>
        public void Override(Type classType, SyncTaskType taskType)
        {
            if (_syncTypeMap.ContainsValue(taskType))
            {
                _syncTypeMap.Remove(_syncTypeMap.First(t => t.Value == taskType).Key);
            }

            _syncTypeMap[classType] = taskType;
        }

        /// <summary>
        /// Discards all Add and Override changes and restores the built-in class map.
        /// </summary>
        public void Reset()
        {
            _syncTypeMap.Clear();
            InitializeTypeMap();
        }

        public static SyncTaskTypeMapper Mapper => _instance ?? (_instance = new SyncTaskTypeMapper());

        public static SyncTaskType GetTaskType(Type type)
        {
            return Mapper.GetSyncTaskType(type);
        }

        public static Type GetClassType(SyncTaskType type)
        {
            return Mapper.GetSyncClassType(type);
        }

        public static SyncTaskDef GetSyncTypeDef(SyncTaskType type)
        {
            return Mapper.GetSyncTaskDef(type);
        }
    }
}
