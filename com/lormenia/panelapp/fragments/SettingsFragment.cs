/*
 * Settings screen. When its view is built it tells the console navigation bar to refresh for
 * settings and leaves full screen, which needs the host to be a ConsoleActivity or the cast
 * throws. A tap on the device-log entry opens the device log.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using com.lormenia.panelapp.activities;
using com.lormenia.panelapp.utils;
using CoreLibrary.App;
using CoreLibrary.App.MessageSystem;

namespace com.lormenia.panelapp.fragments
{
    public class SettingsFragment : BaseFragment
    {
        public override string CustomTag => "SettingsFragment";

        public override int LayoutId => Resource.Layout.settings;

        protected override void InitContentView(View rootView, LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Only ConsoleNavigationBarFragment is addressed, and a message that cannot be
            // delivered is dropped.
            MessageHub.Open.SendMessage(AndroidMessageFactory.CreateNavigationBarRefreshSettings(),
                                        MessageDeliverFailAction.Discard,
                                        typeof(ConsoleNavigationBarFragment));

            ((ConsoleActivity)Activity).SetFullScreen(false);

            rootView.FindViewById<TextView>(Resource.Id.settings_device_log).Click += OnDeviceLogClicked;
        }

        private void OnDeviceLogClicked(object sender, EventArgs e)
        {
            // Pushed onto the back stack without animation, so Back returns to settings.
            FragmentHandler.AddFragment(new ConsoleDeviceLogFragment(), false, false);
        }
    }
}
