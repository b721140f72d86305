// Stand-in for the Android platform: Android.Webkit. The web view keeps its URL (saved and restored in a Bundle) and asks its
// WebViewClient before a navigation of the page loads; pages are not fetched or rendered.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public sealed class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

        public abstract class FileChooserParams : Java.Lang.Object
        {
            public abstract Intent CreateIntent();
        }
    }

    public class WebView : View
    {
        private const string UrlKey = "WEBVIEW_CHROMIUM_STATE";

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public WebViewClient WebViewClient { get; private set; }
        public WebChromeClient WebChromeClient { get; private set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;
        /// <summary>
        /// Nothing is exposed to the page here, whereas Android makes the object callable from the
        /// page's JavaScript under that name.
        /// </summary>
        public void AddJavascriptInterface(Java.Lang.Object obj, string name) { }
        /// <summary>
        /// Nothing is fetched again; the view only scrolls back to the top, unlike Android, which
        /// reloads the page.
        /// </summary>
        public void Reload() { if (Url != null) ScrollTo(0, 0); }

        public void LoadUrl(string url)
        {
            Url = url;
            ScrollTo(0, 0);
        }

        public void SaveState(Bundle outState)
        {
            if (Url != null) outState.PutString(UrlKey, Url);
        }

        public void RestoreState(Bundle inState)
        {
            var saved = inState?.GetString(UrlKey);
            if (saved != null) LoadUrl(saved);
        }

        // A navigation started by the page (a link): the client may take it over.
        internal bool Navigate(string url)
        {
            if (WebViewClient != null && WebViewClient.ShouldOverrideUrlLoading(this, url)) return false;
            LoadUrl(url);
            return true;
        }
    }

    // What the page's file input gets back from the chooser.
    internal sealed class FileInputCallback : Java.Lang.Object, IValueCallback
    {
        public void OnReceiveValue(Java.Lang.Object value)
        {
            var files = value is Java.Lang.JavaArray a ? a.Items : new[] { value };
            var names = string.Join(", ", files.Where(f => f != null));
            Phone.Print("web file input: " + (names == "" ? "none" : names));
        }
    }

    internal sealed class FileInputParams : WebChromeClient.FileChooserParams
    {
        public override Intent CreateIntent() => new Intent(Intent.ActionGetContent).SetType("*/*");
    }
}
