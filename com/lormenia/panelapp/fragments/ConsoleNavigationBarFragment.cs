/*
 * Toolbar for the console screen. It tints icons and button backgrounds with brand colours and
 * switches between web view, device log and settings button sets when MessageHub messages arrive.
 * Clicks are sent as messages to the web view or device log fragment, or open InitActivity. Every
 * visibility change runs through PostUi, so it needs a live handler.
 */
using System;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using CoreLibrary.App;
using CoreLibrary.App.Configs;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.App.Presenters;
using com.lormenia.panelapp.activities;
using com.lormenia.panelapp.utils;

namespace com.lormenia.panelapp.fragments
{
    public class ConsoleNavigationBarFragment : BasePresenterFragment<ActivityLogPresenter>, IMessageReceiver
    {
        private LinearLayout _llayMenu;
        private RelativeLayout _btnSite;
        private RelativeLayout _btnHome;
        private RelativeLayout _btnRefresh;
        private RelativeLayout _btnSettings;
        private RelativeLayout _btnBack;
        private RelativeLayout _btnSend;

        /// <summary>
        /// Built on the first SetMenuButtonColor call and then shared by the five coloured buttons.
        /// </summary>
        private StateListDrawable _buttonBackgroundDrawable;

        public override string CustomTag
        {
            get { return "ConsoleNavigationBarFragment"; }
        }

        public override int LayoutId
        {
            get { return Resource.Layout.ConsoleNavigationBarLayout; }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected override void InitContentView(View rootView, LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Registering here makes ProcessMessage receive the toolbar mode messages.
            MessageHub.Open.RegisterReceiver(this, false);

            _llayMenu = (LinearLayout)rootView.FindViewById(Resource.Id.llayNavMenu);

            var color = ConfigService.Brand.ColorToolbarIcons;

            var imgSite = rootView.FindViewById<ImageView>(Resource.Id.id_img_site);
            imgSite.Drawable.ApplyColorOverlay(color);

            _btnSite = (RelativeLayout)rootView.FindViewById(Resource.Id.navMenu_bt_site);
            SetMenuButtonColor(_btnSite);
            _btnSite.Click += OnSiteClicked;

            var imgHome = rootView.FindViewById<ImageView>(Resource.Id.id_home);
            imgHome.Drawable.ApplyColorOverlay(color);

            _btnHome = (RelativeLayout)rootView.FindViewById(Resource.Id.navMenu_bt_home);
            SetMenuButtonColor(_btnHome);
            _btnHome.Click += OnHomeClicked;

            var imgRefresh = rootView.FindViewById<ImageView>(Resource.Id.id_refresh);
            imgRefresh.Drawable.ApplyColorOverlay(color);

            _btnRefresh = (RelativeLayout)rootView.FindViewById(Resource.Id.navMenu_bt_refresh);
            SetMenuButtonColor(_btnRefresh);
            _btnRefresh.Click += OnRefreshClicked;

            var imgSettings = rootView.FindViewById<ImageView>(Resource.Id.id_settings);
            imgSettings.Drawable.ApplyColorOverlay(color);

            _btnSettings = (RelativeLayout)rootView.FindViewById(Resource.Id.navMenu_bt_settings);
            SetMenuButtonColor(_btnSettings);
            _btnSettings.Click += OnSettingsClicked;

            var imgBack = rootView.FindViewById<ImageView>(Resource.Id.id_back);
            imgBack.Drawable.ApplyColorOverlay(color);

            _btnBack = (RelativeLayout)rootView.FindViewById(Resource.Id.navMenu_bt_back);
            SetMenuButtonColor(_btnBack);
            _btnBack.Click += OnBackClicked;

            _btnSend = (RelativeLayout)rootView.FindViewById(Resource.Id.navMenu_bt_send);
            // The send button gets neither an icon tint nor the brand background.
            _btnSend.Click += OnSendClicked;

            // The toolbar starts in web view mode.
            DisplayWebViewToolbarButtons();
        }

        public void ProcessMessage(CoreLibrary.App.MessageSystem.Message param)
        {
            // Message types other than these three are ignored.
            switch (param.MessageType)
            {
                case MessageType.AndroidNavigationBarShowDeviceLogging:
                    {
                        DisplayDeviceLogToolbarButtons();
                        break;
                    }
                case MessageType.AndroidNavigationBarShowWebView:
                    {
                        DisplayWebViewToolbarButtons();
                        break;
                    }
                case MessageType.AndroidNavigationBarRefreshSettings:
                    {
                        DisplaySettingsToolbarButtons();
                        break;
                    }
            }
        }

        private void DisplayWebViewToolbarButtons()
        {
            PostUi(() =>
            {
                BrandInfo brand = ConfigService.Brand;

                // The site button is shown only when the server-init screen is enabled, the same
                // setting that makes InitActivity go straight to the console.
                _btnSite.Visibility = brand.VisibilityServerInit ? ViewStates.Visible : ViewStates.Gone;
                _btnHome.Visibility = ViewStates.Visible;
                _btnRefresh.Visibility = ViewStates.Visible;
                _btnSettings.Visibility = ViewStates.Visible;
                _btnBack.Visibility = ViewStates.Gone;
                _btnSend.Visibility = ViewStates.Gone;
            });
        }

        private void DisplayDeviceLogToolbarButtons()
        {
            // Device log mode shows only Back and Send.
            PostUi(() =>
            {
                _btnBack.Visibility = ViewStates.Visible;
                _btnSite.Visibility = ViewStates.Gone;
                _btnHome.Visibility = ViewStates.Gone;
                _btnRefresh.Visibility = ViewStates.Gone;
                _btnSettings.Visibility = ViewStates.Gone;
                _btnSend.Visibility = ViewStates.Visible;
            });
        }

        private void DisplaySettingsToolbarButtons()
        {
            // Settings mode shows only Back.
            PostUi(() =>
            {
                _btnBack.Visibility = ViewStates.Visible;
                _btnSite.Visibility = ViewStates.Gone;
                _btnHome.Visibility = ViewStates.Gone;
                _btnRefresh.Visibility = ViewStates.Gone;
                _btnSettings.Visibility = ViewStates.Gone;
                _btnSend.Visibility = ViewStates.Gone;
            });
        }

        private void SetMenuButtonColor(RelativeLayout button)
        {
            if (_buttonBackgroundDrawable == null)
            {
                BrandInfo brand = ConfigService.Brand;

                _buttonBackgroundDrawable = new StateListDrawable();
                // StateListDrawable uses the first state set that matches, in the order added. A
                // pressed button that is not focused skips the first two entries and gets the
                // pressed colour. The empty set is added last because it matches any state and
                // serves as the default.
                _buttonBackgroundDrawable.AddState(new[] { Android.Resource.Attribute.StateFocused, Android.Resource.Attribute.StatePressed },
                    AndroidUtils.GetColorDrawable(brand.ColorToolbarBackgroundPressed));
                _buttonBackgroundDrawable.AddState(new[] { Android.Resource.Attribute.StateFocused }, AndroidUtils.GetColorDrawable(brand.ColorToolbarBackground));
                _buttonBackgroundDrawable.AddState(new[] { Android.Resource.Attribute.StatePressed }, AndroidUtils.GetColorDrawable(brand.ColorToolbarBackgroundPressed));
                _buttonBackgroundDrawable.AddState(new int[] { }, AndroidUtils.GetColorDrawable(brand.ColorToolbarBackground));
            }

            button.Background = _buttonBackgroundDrawable;
        }

        private void OnSiteClicked(object sender, EventArgs e)
        {
            // Replaces the console with the init screen.
            AndroidUtils.StartNewActivity(Activity, typeof(InitActivity), true);
        }

        private void OnRefreshClicked(object sender, EventArgs e)
        {
            // This and the next two handlers message ConsoleWebViewFragment; with Discard, nothing
            // happens if it cannot be reached.
            MessageHub.Open.SendMessage(AndroidMessageFactory.CreateNavigationBarRefreshWebView(), MessageDeliverFailAction.Discard, typeof(ConsoleWebViewFragment));
        }

        private void OnSettingsClicked(object sender, EventArgs e)
        {
            MessageHub.Open.SendMessage(AndroidMessageFactory.CreateNavigationBarShowSettings(), MessageDeliverFailAction.Discard, typeof(ConsoleWebViewFragment));
        }

        private void OnHomeClicked(object sender, EventArgs e)
        {
            MessageHub.Open.SendMessage(AndroidMessageFactory.CreateNavigationBarLoadWebViewUrl(), MessageDeliverFailAction.Discard, typeof(ConsoleWebViewFragment));
        }

        private void OnSendClicked(object sender, EventArgs e)
        {
            // Addressed to the device log fragment, which this toolbar shows buttons for in device
            // log mode.
            MessageHub.Open.SendMessage(AndroidMessageFactory.CreateNavigationBarSendDeviceLog(), MessageDeliverFailAction.Discard, typeof(ConsoleDeviceLogFragment));
        }

        private void OnBackClicked(object sender, EventArgs e)
        {
            // Pops the fragment back stack through the host activity, on the main looper.
            PostUi(() => { FragmentHandler.PopBackStack(); });
        }
    }
}
