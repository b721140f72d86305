// Stand-in for the Android platform: Android.Webkit. The web view keeps its URL and history and asks its
// WebViewClient before a navigation of the page loads; pages are not fetched or rendered.
using System;
using System.Collections.Generic;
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

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public sealed class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
    }

    public sealed class WebBackForwardList : Java.Lang.Object
    {
        internal WebBackForwardList(int size) { Size = size; }
        public int Size { get; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url.ToString());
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
        private const string HistoryKey = "WEBVIEW_CHROMIUM_STATE";
        private readonly List<string> _history = new List<string>();
        private int _index = -1;

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url => _index < 0 ? null : _history[_index];
        public WebViewClient WebViewClient { get; private set; }
        public WebChromeClient WebChromeClient { get; private set; }

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;
        public void AddJavascriptInterface(Java.Lang.Object obj, string name) { }
        public void Reload() { if (Url != null) Show(Url); }

        public void LoadUrl(string url)
        {
            _history.RemoveRange(_index + 1, _history.Count - _index - 1);
            _history.Add(url);
            _index = _history.Count - 1;
            Show(url);
        }

        public WebBackForwardList SaveState(Bundle outState)
        {
            if (_index < 0) return null;
            outState.PutString(HistoryKey, string.Join("\n", _history.Take(_index + 1)));
            return new WebBackForwardList(_index + 1);
        }

        public WebBackForwardList RestoreState(Bundle inState)
        {
            var saved = inState?.GetString(HistoryKey);
            if (saved == null) return null;
            _history.Clear();
            _history.AddRange(saved.Split('\n'));
            _index = _history.Count - 1;
            Show(Url);
            return new WebBackForwardList(_history.Count);
        }

        // A navigation started by the page (a link): the client may take it over.
        internal bool Navigate(string url)
        {
            if (WebViewClient != null && WebViewClient.ShouldOverrideUrlLoading(this, new Request(url))) return false;
            LoadUrl(url);
            return true;
        }

        private void Show(string url)
        {
            ScrollTo(0, 0);
        }

        private sealed class Request : Java.Lang.Object, IWebResourceRequest
        {
            public Request(string url) { Url = Android.Net.Uri.Parse(url); }
            public Android.Net.Uri Url { get; }
        }
    }

    // What the page's file input gets back from the chooser.
    internal sealed class FileInputCallback : Java.Lang.Object, IValueCallback
    {
        public void OnReceiveValue(Java.Lang.Object value)
        {
            var files = value is Java.Lang.JavaArray a ? a.Items : new[] { value };
            Phone.Print("web file input: " + string.Join(", ", files.Where(f => f != null)));
        }
    }

    internal sealed class FileInputParams : WebChromeClient.FileChooserParams
    {
        public override Intent CreateIntent() => new Intent(Intent.ActionGetContent).AddCategory(Intent.CategoryOpenable).SetType("*/*");
    }
}
