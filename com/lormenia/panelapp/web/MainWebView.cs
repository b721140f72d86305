/*
 * A WebView that turns changes of its vertical scroll offset into two events: ScrollDown when the
 * offset grows and ScrollUp when it shrinks. InitCustomWebview has to be called to enable DOM
 * storage, which WebView leaves off by default.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Webkit;
using com.lormenia.panelapp.ui;

namespace com.lormenia.panelapp.web
{
    /// <summary>
    /// The portal's web view; it tells whether its content scrolls up or down.
    /// </summary>
    public class MainWebView : WebView
    {
        public event ScrollChangeHandler ScrollUp;
        public event ScrollChangeHandler ScrollDown;

        public MainWebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void InitCustomWebview()
        {
            Settings.DomStorageEnabled = true;
        }

        public void Refresh()
        {
            Reload();
        }

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
            // t is the new top offset: going from 120 to 150 fires ScrollDown, and a purely
            // horizontal scroll fires neither event.
            if (t > oldt)
            {
                ScrollDown?.Invoke(this, EventArgs.Empty);
            }
            else if (t < oldt)
            {
                ScrollUp?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
