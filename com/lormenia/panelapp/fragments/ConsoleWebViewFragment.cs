/*
 * Hosts the panel portal in a JavaScript-enabled web view, activating the device first and showing
 * a retry panel when activation fails. Presenter events subscribed in OnCreate (survey prompts,
 * modals, log send failures, activation result, Bluetooth check) are answered mostly by posting UI
 * work through PostUi. Navigation bar messages from the message hub either refresh or reload the
 * page, or save the web view's state into _webBundle before opening the device log or settings
 * fragment. ActivateDevice and OnActivationFinished restore that saved state instead of reloading
 * the portal URL. Survey launch items become dialog fragments that are batched through the alert
 * batch service, and proceeding loads the survey URL when the device is online.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using com.lormenia.panelapp.activities;
using com.lormenia.panelapp.ui;
using com.lormenia.panelapp.utils;
using com.lormenia.panelapp.web;
using CoreLibrary.App;
using CoreLibrary.App.AlertTrack;
using CoreLibrary.App.Logging;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.App.Presenters;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using CoreLibrary.Geofencing;
using CoreLibrary.Sychronization;
using CoreLibrary.Sychronization.Task;
using System;
using Message = CoreLibrary.App.MessageSystem.Message;
using System.Collections.Generic;
using Task = System.Threading.Tasks.Task;

namespace com.lormenia.panelapp.fragments
{
    public class ConsoleWebViewFragment : BasePresenterFragment<PanelPortalWebPresenter>,
                                          IMessageReceiver
    {
        /// <summary>
        /// This is assigned in InitContentView, and every handler and message case that uses it
        /// assumes the view has already been created.
        /// </summary>
        private MainWebView _currentWebView = null;

        /// <summary>
        /// Stays null until the user opens the device log or settings. Once it is set, activation
        /// restores this state instead of loading the portal URL.
        /// </summary>
        private Bundle _webBundle;
        private LinearLayout _llayError;
        private Button _btnRetryActivate;
        private TextView _txtErrorMessageHeader;
        private TextView _txtErrorMessage;

        public override string CustomTag => "ConsoleWebViewFragment";

        public override int LayoutId => Resource.Layout.console_webview;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // All presenter events are subscribed once per fragment instance here, not on every
            // view creation.
            Presenter.PushMessageStartSurvey += OnPushMessageStartSurvey;
            Presenter.ScriptFunctionShowModalReceived += OnScriptFunctionShowModalReceived;
            Presenter.ScriptFunctionStartSurveyReceived += OnScriptFunctionStartSurveyReceived;
            Presenter.ScriptFunctionIsSurveyInProgress += OnScriptFunctionIsSurveyInProgress;
            Presenter.SendLogFail += OnSendLogFail;
            Presenter.ActivationFinished += OnActivationFinished;
            Presenter.CheckForBluetooth += OnCheckForBluetooth;
        }

        protected override void InitContentView(View rootView, LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            MessageHub.Open.SendMessage(AndroidMessageFactory.CreateNavigationBarShowWebView(),
                                        MessageDeliverFailAction.Discard,
                                        typeof(ConsoleNavigationBarFragment));

            // This registration is paired with UnregisterReceiver in OnDestroyView, so messages
            // reach this fragment only while its view exists.
            MessageHub.Open.RegisterReceiver(this, false);

            ((ConsoleActivity)Activity).SetFullScreen(true);

            _currentWebView = rootView.FindViewById<MainWebView>(Resource.Id.web_view);
            _currentWebView.Settings.JavaScriptEnabled = true;
            _currentWebView.SetWebChromeClient(new MainWebChromeClient(Activity));

            _currentWebView.OverScrollMode = OverScrollMode.OverScrollNever;
            _currentWebView.ScrollbarFadingEnabled = true;

            // Scrolling up shows the console navigation bar and scrolling down hides it, through
            // the two handlers below.
            _currentWebView.ScrollUp += OnWebViewScrollUp;
            _currentWebView.ScrollDown += OnWebViewScrollDown;

            _currentWebView.ScrollBarStyle = ScrollbarStyles.InsideOverlay;

            _currentWebView.SetWebViewClient(new MainWebViewWebClient(this, true, _currentWebView));
            _currentWebView.InitCustomWebview();
            // Page scripts reach this interface under the name "panelapp".
            _currentWebView.AddJavascriptInterface(new WebViewJavascriptInterface(Activity), "panelapp");

            _llayError = (LinearLayout)rootView.FindViewById(Resource.Id.llay_error);
            _txtErrorMessageHeader = (TextView)rootView.FindViewById(Resource.Id.txt_message_header);
            // The error panel's texts are set here once. The panel stays hidden until
            // OnActivationFinished reports a failure.
            _txtErrorMessageHeader.Text = "Error";
            _txtErrorMessage = (TextView)rootView.FindViewById(Resource.Id.txt_error_message);
            _txtErrorMessage.Text = "Unable to reach the Site provided.";

            _btnRetryActivate = (Button)rootView.FindViewById(Resource.Id.btn_activate_try_again);
            // Removing the handler before adding it leaves a single subscription if this runs
            // again for the same button instance.
            _btnRetryActivate.Click -= OnRetryActivation;
            _btnRetryActivate.Click += OnRetryActivation;
            _btnRetryActivate.Text = "Try Again?";

            // Activation starts on every view creation. The page is then loaded either directly in
            // ActivateDevice or later in OnActivationFinished.
            ActivateDevice();
        }

        /// <summary>
        /// Called only from OnRequestPermissionsResult after every requested location permission
        /// has been granted. It starts geofences and GPS, then queues a location download for the
        /// current panel with the Bluetooth check enabled.
        /// </summary>
        private void startLocationManagerUpdates()
        {
            PanelMobile.Instance.GetService<ILocationManager>().StartGeofences();
            PanelMobile.Instance.GetService<ILocationManager>().StartGpsUpdates();
            PanelMobile.Instance.GetService<ISyncTaskService>().AddSyncTask(new DownloadLocationsAndActionsTask
            {
                PanelId = PanelMobile.Instance.GetService<PanelServerManager>().GetPanelId(),
                ShowCheckForBluetooth = true
            });
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();
            AnimationFactory.IsMenuShown = true;
            // Asked again on every resume, with request code 0. OnRequestPermissionsResult does
            // not look at the code.
            RequestPermissions(new[] { "android.permission.ACCESS_FINE_LOCATION", "android.permission.ACCESS_COARSE_LOCATION" }, 0);
            // The callback receives the pending launch items. It logs how many there are and hands
            // them to ShowLaunchSurveyDialog for batching.
            Presenter.ShowSurveyLaunchModal(items =>
                                            {

                                                ConsoleLogger.Info("Show survey launch message: count: " + items.Count);
                                                ShowLaunchSurveyDialog(items);
                                            });
        }

        public override void OnDestroyView()
        {
            // Unregistering before the base teardown stops hub messages from reaching a fragment
            // whose web view is going away.
            MessageHub.Open.UnregisterReceiver(this, false);
            base.OnDestroyView();
        }

        public override void
            OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // An empty result array starts the flag as false, so no location updates begin then.
            // For example, [Granted, Granted] gives true, while [Granted, Denied] gives false.
            var haveAllPermissions = grantResults.Length > 0;

            foreach (var p in grantResults)
                haveAllPermissions = haveAllPermissions && p == Android.Content.PM.Permission.Granted;

            if (haveAllPermissions)
                startLocationManagerUpdates();
        }

        public void ProcessMessage(Message param)
        {
            // Only these four navigation bar messages are handled, and any other type is ignored.
            switch (param.MessageType)
            {
                case MessageType.AndroidNavigationBarRefreshWebView:
                    _currentWebView.Refresh();
                    break;

                case MessageType.AndroidNavigationBarShowDeviceLogging:
                    // A new Bundle replaces any earlier saved state. The state is taken before
                    // leaving, so the rebuilt view can restore the same page.
                    _webBundle = new Bundle();
                    _currentWebView.SaveState(_webBundle);
                    // The device log is added with both flags false, while the settings case below
                    // uses the default AddFragment overload.
                    FragmentHandler.AddFragment(new ConsoleDeviceLogFragment(), false, false);
                    break;

                case MessageType.AndroidNavigationBarLoadWebViewUrl:
                    _currentWebView.LoadUrl(Presenter.GetPanelPortalUrl());
                    break;

                case MessageType.AndroidNavigationBarShowSettings:
                    _webBundle = new Bundle();
                    _currentWebView.SaveState(_webBundle);
                    FragmentHandler.AddFragment(new SettingsFragment());
                    break;
            }
        }

        /// <summary>
        /// If the event is raised on the UI thread, RunOnUiThread runs the action immediately, so
        /// Set runs before Wait and the call returns without blocking.
        /// </summary>
        private void OnScriptFunctionIsSurveyInProgress(object sender,
                                                        PanelPortalWebPresenter.IsSurveyInProgressEventArgs e)
        {
            // The presenter reads the URL when this handler returns: read it on the UI thread and wait for it.
            var urlRead = new System.Threading.ManualResetEventSlim();
            Activity.RunOnUiThread(() =>
                   {
                       e.CurrentUrl = _currentWebView.Url;
                       urlRead.Set();
                   });
            urlRead.Wait();
        }

        private void OnScriptFunctionShowModalReceived(object sender,
                                                       PanelPortalWebPresenter.ShowModalEventArgs e)
        {
            PostUi(() =>
                   {
                       AndroidUtils.ShowAlert(Activity, e.Message, AlertTrackType.Message);
                   });
        }

        /// <summary>
        /// A push message and the page script below lead to the same flow. The presenter collects
        /// the pending launch items and ShowLaunchSurveyDialog batches them.
        /// </summary>
        private void OnPushMessageStartSurvey(object sender, EventArgs e)
        {
            PostUi(() =>
            {
                Presenter.ShowSurveyLaunchModal(ShowLaunchSurveyDialog);
            });
        }

        private void OnScriptFunctionStartSurveyReceived(object sender, EventArgs e)
        {
            PostUi(() =>
                   {
                       Presenter.ShowSurveyLaunchModal(ShowLaunchSurveyDialog);
                   });
        }

        private void OnCheckForBluetooth(object sender, EventArgs e)
        {
            // The alert needs three conditions: Bluetooth is supported, a beacon location exists
            // and Bluetooth is off. Because the check short-circuits, the location lookup runs
            // only on devices that support Bluetooth.
            if (PanelMobile.Instance.GetService<IDeviceManager>().IsBluetoothSupported
                && new LocationDataManager().CheckBeaconLocationExists()
                && !PanelMobile.Instance.GetService<IDeviceManager>().IsBluetoothEnabled)
            {
                PostUi(() =>
                       {
                           AndroidUtils.ShowAlert(Activity,
                                                  "To participate in beacon triggered surveys, please turn on Bluetooth.",
                                                  AlertTrackType.Message);
                       });
            }
        }

        /// <summary>
        /// Creates one dialog per item and hands them all to the batch service in a single call.
        /// The service shows and hides each dialog through its INativeAlert methods. Push items get
        /// the Push track type and every other invoke method gets Triggering.
        /// </summary>
        private void ShowLaunchSurveyDialog(List<SurveyLaunchItem> items)
        {
            var viewsToBatch = new List<AlertTrackItem>();

            foreach (var item in items)
            {
                var dialog = new LaunchSurveyDialogFragment(item, this);
                dialog.ProceedClicked += OnLaunchSurveyDialogProceedClicked;

                viewsToBatch.Add(new AlertTrackItem(dialog, item.InvokeMethod == SurveyInvokeMethod.Push ? AlertTrackType.Push : AlertTrackType.Triggering));
            }

            PanelMobile.Instance.GetService<AlertBatchService>().BatchAlert(viewsToBatch);
        }

        private void OnLaunchSurveyDialogProceedClicked(object sender, LaunchSurveyDialogFragment.LaunchSurveyDialogArgs e)
        {
            // Connectivity is checked before asking the presenter for a survey URL, so nothing is
            // requested while the device is offline.
            if (!PanelMobile.Instance.GetService<IDeviceManager>().ConnectionStatus.IsOnline)
            {
                PostUi(() =>
                {
                    AndroidUtils.ShowAlert(Activity,
                                           "The survey cannot be accessed because no internet connection is available.",
                                           AlertTrackType.Message);
                });
                return;
            }

            // The presenter resolves the survey URL for the chosen item and passes it to the
            // callback, which loads it in the current web view.
            Presenter.LaunchSurvey(e.LaunchItem,
                                   surveyUrl =>
                                   {
                                       _currentWebView.LoadUrl(surveyUrl);
                                   });
        }

        private void OnWebViewScrollUp(object sender, EventArgs e)
        {
            PostUi(() =>
                   {
                       ((ConsoleActivity)Activity).ShowNavigationBar();
                   });
        }

        private void OnWebViewScrollDown(object sender, EventArgs e)
        {
            PostUi(() =>
                   {
                       ((ConsoleActivity)Activity).HideNavigationBar();
                   });
        }

        private void OnSendLogFail(object sender, EventArgs e)
        {
            PostUi(() =>
                   {
                       AndroidUtils.ShowAlert(Activity,
                                              "Failed to send log because authentication failed.",
                                              AlertTrackType.Message);
                   });
        }

        /// <summary>
        /// On success it hides the modal, records that the app has connected once, and then either
        /// loads the portal URL (when no state is saved) or restores the saved page. On failure it
        /// swaps the web view for the error panel.
        /// </summary>
        private void OnActivationFinished(object sender, PanelPortalWebPresenter.ActivationEventArgs e)
        {
            PostUi(() =>
                   {
                       if (e.ActivationSucceeded)
                       {
                           HideProgressModal();

                           // The preference value is stored as the string from bool.TrueString.
                           new AppPrefDataManager().SetPref(new AppPref
                           {
                               Key = "appprefkeys_isconnectedonce",
                               Value = bool.TrueString
                           });

                           if (_webBundle == null)
                           {
                               _currentWebView.LoadUrl(Presenter.GetPanelPortalUrl());
                               return;
                           }

                           _currentWebView.RestoreState(_webBundle);
                       }
                       else
                       {
                           _llayError.Visibility = ViewStates.Visible;
                           _currentWebView.Visibility = ViewStates.Gone;

                           HideProgressModal();
                       }
                   });
        }

        /// <summary>
        /// Reverses the failure layout before activation runs again.
        /// </summary>
        private void OnRetryActivation(object sender, EventArgs e)
        {
            _currentWebView.Visibility = ViewStates.Visible;
            _llayError.Visibility = ViewStates.Gone;

            ActivateDevice();

        }

        /// <summary>
        /// When ConnectToPanelPortal returns false, the page is shown at once from the saved state
        /// or the portal URL. When it returns true, nothing more happens here and
        /// OnActivationFinished loads the page; the callback passed in shows the progress modal.
        /// </summary>
        private void ActivateDevice()
        {
            if (!Presenter.ConnectToPanelPortal(() =>
                                                {
                                                    ShowProgressModal("");
                                                }))
            {
                if (_webBundle == null)
                {
                    _currentWebView.LoadUrl(Presenter.GetPanelPortalUrl());
                    return;
                }

                _currentWebView.RestoreState(_webBundle);
            }
        }

        #region Dialgs

        /// <summary>
        /// A survey prompt dialog that implements INativeAlert so the alert batch service can show
        /// and hide it. _isDisplayed tracks whether the dialog is currently on screen.
        /// </summary>
        private class LaunchSurveyDialogFragment : Android.App.DialogFragment,
                                                   INativeAlert
        {
            private SurveyLaunchItem item;
            private readonly BaseFragment fragment;
            private bool _isDisplayed;

            public event EventHandler<LaunchSurveyDialogArgs> ProceedClicked;

            public LaunchSurveyDialogFragment(SurveyLaunchItem item, BaseFragment fragment)
            {
                this.item = item;
                this.fragment = fragment;
                _isDisplayed = false;
            }

            public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                // OK raises ProceedClicked with this dialog's item. Cancel does nothing beyond the
                // dismissal that AlertDialog buttons perform.
                return new Android.App.AlertDialog.Builder(Activity)
                    .SetMessage(item.Message)
                    .SetPositiveButton("OK", OnYesClicked)
                    .SetNegativeButton("Cancel", OnNoClicked)
                    .Create();
            }

            private void OnYesClicked(object sender, DialogClickEventArgs args)
            {
                ProceedClicked?.Invoke(this, new LaunchSurveyDialogArgs { LaunchItem = item });
            }

            private void OnNoClicked(object sender, DialogClickEventArgs args)
            {

            }
            public bool IsDisplayed() => _isDisplayed;

            public void ShowAlertTrack()
            {
                // The dialog is shown on the UI thread through the owning fragment. A new Guid in
                // the tag gives every batched dialog its own tag in the fragment manager.
                fragment.PostUi(() =>
                 {
                     _isDisplayed = true;
                     Show(fragment.FragmentManager, "launchSurveyDialog_" + Guid.NewGuid());
                 });
            }

            public void HideAlertTrack()
            {
                fragment.PostUi(() =>
                {
                    // OnDismiss clears the flag as well, which covers dialogs closed by their own
                    // buttons or by back rather than by this call.
                    Dismiss();
                    _isDisplayed = false;
                });
            }

            public override void OnDismiss(Android.Content.IDialogInterface dialog)
            {
                base.OnDismiss(dialog);
                _isDisplayed = false;
            }

            public class LaunchSurveyDialogArgs : EventArgs
            {
                public SurveyLaunchItem LaunchItem { get; set; }
            }
        }
        #endregion
    }
}
