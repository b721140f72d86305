/*
 * Reports the current orientation and a size class from the application's resource configuration,
 * read afresh on each access.
 */
using Android.Content.Res;
using CoreLibrary.App;
using ScreenOrientation = CoreLibrary.App.ScreenOrientation;

namespace com.lormenia.panelapp
{
    public class AndroidScreenManager : IScreenManager
    {
        private static Configuration Configuration => MainApplication.AppContext.Resources.Configuration;

        /// <summary>
        /// Any orientation other than Landscape, including undefined, counts as Portrait.
        /// </summary>
        public ScreenOrientation Orientation =>
            Configuration.Orientation == Android.Content.Res.Orientation.Landscape ? ScreenOrientation.Landscape : ScreenOrientation.Portrait;

        /// <summary>
        /// Uses the smallest screen width in dp: 800 gives Tablet10, 640 gives Tablet7 and 360
        /// gives Phone.
        /// </summary>
        public ScreenSize Size =>
            Configuration.SmallestScreenWidthDp >= 720 ? ScreenSize.Tablet10
            : Configuration.SmallestScreenWidthDp >= 600 ? ScreenSize.Tablet7 : ScreenSize.Phone;
    }
}
