/*
 * Opens the setup flow with two choices: the demo site or the user's own panel. The demo choice
 * shows a progress modal and asks the presenter to connect to the demo. The result comes back
 * through ActivationFinished, which hides the modal and then either connects to the web and opens
 * ConsoleActivity, or shows an alert. The own-panel choice pushes InitPortalSelectionFragment,
 * where the site and panel details are entered.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.lormenia.panelapp.activities;
using com.lormenia.panelapp.utils;
using CoreLibrary.App;
using CoreLibrary.App.AlertTrack;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.App.Presenters;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using System;

namespace com.lormenia.panelapp.fragments
{
    public class InitSiteIntroFragment : BasePresenterFragment<PanelInitPresenter>
    {
        public override string CustomTag => "InitSiteIntroFragment-";

        public override int LayoutId => Resource.Layout.init_site_intro;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The handler is attached in OnCreate, so it is subscribed once per fragment instance.
            Presenter.ActivationFinished += OnActivationFinished;
        }

        protected override void InitContentView(View rootView, LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var demoButton = rootView.FindViewById<LinearLayout>(Resource.Id.btn_site_demo);
            demoButton.Click += OnDemoClicked;

            var yourpanelButton = rootView.FindViewById<LinearLayout>(Resource.Id.btn_site_your);
            yourpanelButton.Click += OnYourPanelClicked;
        }

        /// <summary>
        /// The presenter raises this event, so the modal change and the navigation are posted to
        /// the UI thread.
        /// </summary>
        private void OnActivationFinished(object sender, PanelInitPresenter.PanelInitEventArgs e)
        {
            PostUi(() =>
                {
                    HideProgressModal();

                    if (e.IsActivated)
                    {
                        Presenter.ConnectToWeb(() =>
                                               {
                                                   AndroidUtils.StartNewActivity(Activity,
                                                                                 typeof(ConsoleActivity),
                                                                                 true);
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

        private void OnDemoClicked(object sender, EventArgs e)
        {
            // The modal stays up until OnActivationFinished hides it, whichever way activation
            // turns out.
            ShowProgressModal("");
            Presenter.ConnectToDemo();
        }

        private void OnYourPanelClicked(object sender, EventArgs e)
        {
            // Both flags passed to AddFragment are false, matching the way the portal screen opens
            // site selection.
            FragmentHandler.AddFragment(new InitPortalSelectionFragment(), false, false);
        }
    }
}
