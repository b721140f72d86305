using Newtonsoft.Json;

namespace CoreLibrary.Scheduler.Job
{
    public static class ScheduledJobSerializer
    {
        public static string Serialize(BaseScheduledJob task)
        {
            return JsonConvert.SerializeObject(task);
        }

        public static object Deserialize(string json, System.Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }
    }
}
