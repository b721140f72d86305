/*
 * Collects the site URL, panel ID and portal code needed to activate the panel. Three fields
 * mirror the edit texts: the presenter fills them in InitContentView, OnStart copies them back
 * into the boxes, and after-text-changed handlers keep them current as the user types. Apply
 * checks the site and panel ID through the presenter and then starts the connection behind a
 * progress modal. ActivationFinished either connects to the web and opens ConsoleActivity, or
 * shows an alert.
 */
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using com.lormenia.panelapp.activities;
using com.lormenia.panelapp.utils;
using CoreLibrary.App;
using CoreLibrary.App.AlertTrack;
using CoreLibrary.App.Presenters;
using System;

namespace com.lormenia.panelapp.fragments
{
    public class InitPortalSelectionFragment : BasePresenterFragment<PanelInitPresenter>
    {
        private EditText _txtPanelID;
        private EditText _txtPortalCode;
        private EditText _txtSite;

        private string _selectedServerURL = "";
        private string _enteredPanelID = "";
        private string _enteredPortalCode = "";

        public override string CustomTag => "InitPortalSelectionFragment";

        public override int LayoutId => Resource.Layout.init_portal_selection;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Presenter.ActivationFinished += OnActivationFinished;
        }

        protected override void InitContentView(View rootView, LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _selectedServerURL = Presenter.GetPanelServerUrl();

            // Whether the server is custom decides below if the site box can be edited.
            bool isCustomServer = Presenter.IsCustomServer();
            _enteredPortalCode = Presenter.GetPortalCode();
            _enteredPanelID = Presenter.GetPanelId();


            rootView.FindViewById<TextView>(Resource.Id.label_site).Text = Presenter.GetSiteLabel();


            _txtSite = rootView.FindViewById<EditText>(Resource.Id.txt_site);
            // The site box is editable only for a custom server. Otherwise it shows the URL on one
            // line, cut off with an ellipsis at the end.
            _txtSite.Enabled = isCustomServer;
            if (!isCustomServer)
            {
                _txtSite.Ellipsize = TextUtils.TruncateAt.End;
                _txtSite.SetSingleLine(true);

            }

            _txtPanelID = rootView.FindViewById<EditText>(Resource.Id.txt_panel_id);
            _txtPanelID.SetMaxWidth(_txtPanelID.Width);

            _txtPortalCode = rootView.FindViewById<EditText>(Resource.Id.txt_portal_code);
            _txtPortalCode.SetMaxWidth(_txtPanelID.Width);

            var btnSelectSite = rootView.FindViewById<Button>(Resource.Id.btn_select_site);
            // Each button handler is removed before it is added, so at most one subscription
            // exists if this runs again for the same button instance.
            btnSelectSite.Click -= OnSiteSelectionClicked;
            btnSelectSite.Click += OnSiteSelectionClicked;

            var btnNext = rootView.FindViewById<Button>(Resource.Id.btn_next);
            btnNext.Click -= OnApplyClicked;
            btnNext.Click += OnApplyClicked;

            var btnBack = rootView.FindViewById<Button>(Resource.Id.btn_back);
            btnBack.Click -= OnBackClicked;
            btnBack.Click += OnBackClicked;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Every OnStart writes the fields back into the boxes, so values typed earlier
            // reappear after the view is rebuilt. The handlers are removed and then added so that
            // at most one subscription exists per box.
            _txtSite.Text = _selectedServerURL;
            _txtSite.AfterTextChanged -= OnOtherSiteChanged;
            _txtSite.AfterTextChanged += OnOtherSiteChanged;

            _txtPanelID.Text = _enteredPanelID;
            _txtPanelID.AfterTextChanged -= OnPanelIDChanged;
            _txtPanelID.AfterTextChanged += OnPanelIDChanged;

            _txtPortalCode.Text = _enteredPortalCode;
            _txtPortalCode.AfterTextChanged -= OnPortalCodeChanged;
            _txtPortalCode.AfterTextChanged += OnPortalCodeChanged;
        }

        /// <summary>
        /// The presenter raises this event; the modal shown in OnApplyClicked is hidden here on the
        /// UI thread before the result is handled.
        /// </summary>
        private void OnActivationFinished(object sender, PanelInitPresenter.PanelInitEventArgs e)
        {
            PostUi(() =>
                {
                    HideProgressModal();

                    if (e.IsActivated)
                    {
                        // After a successful activation the presenter connects to the web, and its
                        // callback starts ConsoleActivity.
                        Presenter.ConnectToWeb(() =>
                                               {
                                                   AndroidUtils.StartNewActivity(Activity,
                                                                                 typeof (ConsoleActivity), true);
                                               });
                    }
                    else
                    {
                        AndroidUtils.ShowAlert(Activity,
                                               "Unable to reach the Site provided.",
                                               AlertTrackType.System);
                    }
                });
        }

        private void OnOtherSiteChanged(object sender, AfterTextChangedEventArgs e)
        {
            _selectedServerURL = _txtSite.Text;
        }

        private void OnPanelIDChanged(object sender, AfterTextChangedEventArgs e)
        {
            _enteredPanelID = _txtPanelID.Text;
        }

        private void OnPortalCodeChanged(object sender, AfterTextChangedEventArgs e)
        {
            _enteredPortalCode = _txtPortalCode.Text;
        }

        private void OnBackClicked(object sender, EventArgs e)
        {
            HideKeyboard();
            FragmentHandler.PopBackStack();
        }

        private void OnApplyClicked(object sender, EventArgs e)
        {
            HideKeyboard();

            string warningMessage;

            // Only the site URL and panel ID are validated; the portal code is passed on without a
            // check. warningMessage is used only when validation fails.
            if (Presenter.ValidatePanelPortal(_selectedServerURL, _enteredPanelID, out warningMessage))
            {
                ShowProgressModal("");

                // OnSiteUrlUpdated is passed as a callback and rereads the server URL from the
                // presenter into the field and the site box.
                Presenter.ConnectToPanelPortal(_selectedServerURL,
                                               _enteredPanelID,
                                               _enteredPortalCode,
                                               OnSiteUrlUpdated);
            }
            else
            {
                AndroidUtils.ShowAlert(Activity, warningMessage, AlertTrackType.System);
            }
        }

        private void OnSiteSelectionClicked(object sender, EventArgs e)
        {
            HideKeyboard();
            // Opens site selection on top of this screen.
            FragmentHandler.AddFragment(new InitSiteSelectionFragment(), false, false);
        }

        private void OnSiteUrlUpdated()
        {
            _selectedServerURL = Presenter.GetPanelServerUrl();
            _txtSite.Text = _selectedServerURL;
        }

        /// <summary>
        /// Any of the three boxes may have the keyboard, so it is hidden for all of them.
        /// </summary>
        private void HideKeyboard()
        {
            AndroidUtils.HideKeyboard(_txtPanelID);
            AndroidUtils.HideKeyboard(_txtPortalCode);
            AndroidUtils.HideKeyboard(_txtSite);
        }
    }
}
