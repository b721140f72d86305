/*
 * Shows or hides a given menu layout at once by switching its visibility, and records the result
 * in one static flag that all callers share.
 */
using Android.Views;
using Android.Widget;

namespace com.lormenia.panelapp.utils
{
    /// <summary>
    /// Shows and hides the console's navigation bar.
    /// </summary>
    public static class AnimationFactory
    {
        public static bool IsMenuShown { get; set; } = true;

        public static void ShowMenu(LinearLayout menu)
        {
            menu.Visibility = ViewStates.Visible;
            IsMenuShown = true;
        }

        public static void HideMenu(LinearLayout menu)
        {
            // Gone, unlike Invisible, also frees the menu's layout space.
            menu.Visibility = ViewStates.Gone;
            IsMenuShown = false;
        }
    }
}
