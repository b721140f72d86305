/*
 * Converts tasks to and from the JSON kept in task rows with Json.NET defaults; Deserialize needs
 * the concrete class from SyncTaskTypeMapper.
 */
using Newtonsoft.Json;
using System;

namespace CoreLibrary.Sychronization.Task
{
    public static class SyncTaskSerializer
    {
        public static string Serialize(BaseSyncTask task)
        {
            return JsonConvert.SerializeObject(task);
        }

        public static object Deserialize(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }
    }
}
