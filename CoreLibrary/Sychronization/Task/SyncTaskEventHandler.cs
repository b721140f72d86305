/*
 * Callback signature for sync task events, passing the sender and SyncTaskEventArgs.
 */
namespace CoreLibrary.Sychronization.Task
{
    public delegate void SyncTaskEventHandler(object sender, SyncTaskEventArgs args);
}
