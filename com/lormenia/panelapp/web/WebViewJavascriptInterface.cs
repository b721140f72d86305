using Android.App;

namespace com.lormenia.panelapp.web
{
    /// <summary>
    /// The object the portal's scripts reach as "panelapp"; it offers them no methods.
    /// </summary>
    public class WebViewJavascriptInterface : Java.Lang.Object
    {
        public WebViewJavascriptInterface(Activity activity)
        {
        }
    }
}
