/*
 * Small stateless Android helpers used across the panel app, plus an alert path that goes through
 * the app's alert batching rather than showing dialogs directly. ShowAlert wraps the message in
 * the nested track class, pairs it with a track type and hands it to the AlertBatchService from
 * PanelMobile.Instance; the track implements INativeAlert by opening its dialog on the activity's
 * UI thread and reporting whether it is still on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using CoreLibrary.App;
using CoreLibrary.App.AlertTrack;

namespace com.lormenia.panelapp.utils
{
    public static class AndroidUtils
    {
        public static void HideTitleBar(Activity activity)
        {
            // Android only accepts this before the activity's content is set, so call it in
            // OnCreate ahead of SetContentView.
            activity.RequestWindowFeature(WindowFeatures.NoTitle);
        }

        public static float pxFromDp(Context context, float dp)
        {
            // Density is pixels per dp: 16 dp on a density-2.0 screen gives 32 px, unrounded.
            return dp * context.Resources.DisplayMetrics.Density;
        }

        /// <summary>
        /// An alert dialog with an OK button, shown through the alert batch with the given track type.
        /// </summary>
        public static void ShowAlert(Activity activity, string message, AlertTrackType trackType)
        {
            PanelMobile.Instance.GetService<AlertBatchService>()
                .BatchAlert(new AlertTrackItem(new AlertDialogTrack(activity, message), trackType));
        }

        public static void StartNewActivity(Activity activity, Type activityType, bool finishCurrent)
        {
            activity.StartActivity(new Intent(activity, activityType));
            // Finishing after the start takes the current activity off the back stack, so Back
            // from the new activity does not return here.
            if (finishCurrent)
            {
                activity.Finish();
            }
        }

        public static void HideKeyboard(View view)
        {
            var inputManager = (InputMethodManager)view.Context.GetSystemService(Context.InputMethodService);
            // None, unlike ImplicitOnly, also hides a keyboard the user opened explicitly.
            inputManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }

        public static ColorDrawable GetColorDrawable(string color)
        {
            return new ColorDrawable(Color.ParseColor(color));
        }

        public static bool CheckSupports(BuildVersionCodes version)
        {
            return Build.VERSION.SdkInt >= version;
        }

        public static bool HasFeature(List<string> features)
        {
            // An empty list gives true, and All stops at the first feature the device lacks.
            return features.All(MainApplication.AppContext.PackageManager.HasSystemFeature);
        }

        private class AlertDialogTrack : INativeAlert
        {
            private readonly Activity _activity;
            private readonly string _message;
            private AlertDialog _dialog;
            private bool _isDisplayed;

            public AlertDialogTrack(Activity activity, string message)
            {
                _activity = activity;
                _message = message;
            }

            public bool IsDisplayed() => _isDisplayed;

            public void ShowAlertTrack()
            {
                // Set before the posted UI work runs, so IsDisplayed is already true before the
                // dialog exists; the DismissEvent handler clears it however the dialog closes.
                _isDisplayed = true;
                _activity.RunOnUiThread(() =>
                {
                    _dialog = new AlertDialog.Builder(_activity)
                        .SetMessage(_message)
                        .SetPositiveButton("OK", (sender, args) => { })
                        .Create();
                    _dialog.DismissEvent += (sender, args) => _isDisplayed = false;
                    _dialog.Show();
                });
            }

            public void HideAlertTrack()
            {
                _activity.RunOnUiThread(() => _dialog?.Dismiss());
            }
        }
    }
}
