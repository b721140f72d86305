/*
 * Converts jobs to and from JSON text with Json.NET for storage; NextRunTime is left out by its
 * JsonIgnore attribute.
 */
using Newtonsoft.Json;

namespace CoreLibrary.Scheduler.Job
{
    public static class ScheduledJobSerializer
    {
        public static string Serialize(BaseScheduledJob job)
        {
            return JsonConvert.SerializeObject(job);
        }

        /// <summary>
        /// Returns object; the caller casts it to the job class matching type.
        /// </summary>
        public static object Deserialize(string json, System.Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }
    }
}
