/*
 * Routes the URLs a page navigates to. When routing is enabled, each URL goes to ProcessScriptUrl
 * together with this client's JintScriptRunner, and a true result keeps the web view from loading
 * it. The runner's engine has one listener, updateLoginStatus, which forwards its string, int,
 * string, string arguments to PanelistManager.UpdateLoginStatus.
 */
using System;
using Android.Webkit;
using com.lormenia.panelapp.fragments;
using CoreLibrary.App;
using CoreLibrary.Scripting;

namespace com.lormenia.panelapp.web
{
    /// <summary>
    /// Hands the portal's bridge URLs to the script engine; other URLs load in the web view.
    /// </summary>
    public class MainWebViewWebClient : WebViewClient
    {
        private readonly bool _handleBridgeUrls;
        private readonly JintScriptRunner _runner = new JintScriptRunner();

        public MainWebViewWebClient(BaseFragment fragment, bool handleBridgeUrls, MainWebView webView)
        {
            _handleBridgeUrls = handleBridgeUrls;
            _runner.Engine.AddEventListener("updateLoginStatus", def =>
                PanelMobile.Instance.GetService<PanelistManager>().UpdateLoginStatus((String)def.GetParam(0),
                    (Int32)def.GetParam(1), (String)def.GetParam(2), (String)def.GetParam(3)),
                FunctionParamDef.Builder.Start().AddDef<String>().AddDef<Int32>().AddDef<String>().AddDef<String>().Build());
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            // False lets the web view load the URL itself; with _handleBridgeUrls off, every URL
            // loads normally and the runner is never consulted.
            return _handleBridgeUrls && ScriptEngineExecutionHelper.ProcessScriptUrl(url, _runner);
        }
    }
}
