/*
 * Shows a platform notification with the given message text.
 */
namespace CoreLibrary
{
    public interface INotificationManager
    {
        void DisplayNotification(string Message);
    }
}
