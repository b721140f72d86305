/*
 * Answers a page's file input field by storing the page's callback on the hosting BaseActivity and
 * launching a chooser for the intent that field describes. The picked file comes back through that
 * activity's OnActivityResult under the SurveyFileChooser request code.
 */
using Android.App;
using Android.Content;
using Android.Webkit;
using com.lormenia.panelapp.activities;

namespace com.lormenia.panelapp.web
{
    /// <summary>
    /// Answers the page's file upload fields with the system file chooser.
    /// </summary>
    public class MainWebChromeClient : WebChromeClient
    {
        private readonly Activity _activity;

        public MainWebChromeClient(Activity activity)
        {
            _activity = activity;
        }

        public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback,
                                               FileChooserParams fileChooserParams)
        {
            ((BaseActivity)_activity).SetValueCallBack(filePathCallback, null);
            _activity.StartActivityForResult(Intent.CreateChooser(fileChooserParams.CreateIntent(), "Select File"),
                                             AndroidActivityRequestCodes.SurveyFileChooser);
            // True tells the WebView that the stored callback will be invoked later, with null for
            // a cancelled pick.
            return true;
        }
    }
}
