/*
 * Pairs a sync task type with a direction. Create sets both properties in one call, and both stay
 * settable afterwards.
 */
using CoreLibrary.App;

namespace CoreLibrary.Sychronization
{
    public class SyncTaskDef
    {
        public static SyncTaskDef Create(SyncTaskType type, SyncDirection direction)
        {
            return new SyncTaskDef() { TaskType = type, Direction = direction };
        }

        public SyncTaskType TaskType { get; set; }
        public SyncDirection Direction { get; set; }
    }
}
