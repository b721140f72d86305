/*
 * Defines alert categories and the contract a platform alert view implements to report whether it
 * is shown, and to show or hide itself.
 */
namespace CoreLibrary.App.AlertTrack
{
    public enum AlertTrackType
    {
        Push,
        Triggering,
        Message,
        System
    }

    public interface INativeAlert
    {
        bool IsDisplayed();
	    void ShowAlertTrack();
        void HideAlertTrack();
    }
}
