/*
 * Translates between job classes and the ScheduledJobType values saved with each scheduled job, so
 * a stored job can be rebuilt as the right class. One lazily created instance holds a dictionary
 * filled once in its constructor, and the two static methods look types up in either direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLibrary.App;
using CoreLibrary.Scheduler.Job;

namespace CoreLibrary
{
    public class ScheduledJobTypeMapper
    {
        private readonly Dictionary<Type, ScheduledJobType> _jobTypeMap;
        private static ScheduledJobTypeMapper _instance;

        private ScheduledJobTypeMapper()
        {
            _jobTypeMap = new Dictionary<Type, ScheduledJobType>();
            InitializeTypeMap();
        }

        /// <summary>
        /// Each job class maps to its own enum value, which keeps the reverse lookup in
        /// GetJobClassType unambiguous.
        /// </summary>
        private void InitializeTypeMap()
        {
            _jobTypeMap[typeof(ScriptFunctionStartSurveyJob)] = ScheduledJobType.ScriptFunctionStartSurvey;
            _jobTypeMap[typeof(UploadEventLogsJob)] = ScheduledJobType.UploadEventLogs;
            _jobTypeMap[typeof(DownloadLocationsJob)] = ScheduledJobType.DownloadLocations;
            _jobTypeMap[typeof(CleanUpLocationScriptHistoryJob)] = ScheduledJobType.CleanUpLocationScriptHistory;
        }

        private ScheduledJobType GetScheduledJobType(Type type)
        {
            if (_jobTypeMap.ContainsKey(type))
                return _jobTypeMap[type];
            // A class that is not registered maps to Unknown rather than throwing.
            return ScheduledJobType.Unknown;
        }

        /// <summary>
        /// Reverse lookup by a linear search over the entries; returns null for Unknown or for any
        /// value not registered.
        /// </summary>
        private Type GetJobClassType(ScheduledJobType type)
        {
            if (_jobTypeMap.ContainsValue(type))
                return _jobTypeMap.First(t => t.Value == type).Key;
            return null;
        }

        public static ScheduledJobTypeMapper Mapper => _instance ?? (_instance = new ScheduledJobTypeMapper());

        public static ScheduledJobType GetJobType(Type type)
        {
            return Mapper.GetScheduledJobType(type);
        }

        public static Type GetClassType(ScheduledJobType type)
        {
            return Mapper.GetJobClassType(type);
        }
    }
}
