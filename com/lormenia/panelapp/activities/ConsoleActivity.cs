/*
 * Hosts the console screen, with a navigation bar fragment in the toolbar slot and a web view
 * fragment below it. On each resume it applies the brand's navigation bar setting and queues
 * device registration and panelist upload sync tasks for the current panel id. Results from the
 * survey file chooser are passed back to the web page through the value callback from
 * GetValueCallBack. HideNavigationBar, ShowNavigationBar and SetFullScreen are public, so other
 * code can animate the menu or stretch the body layout.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using CoreLibrary.App;
using CoreLibrary.App.Configs;
using CoreLibrary.App.Logging;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.App.Presenters;
using CoreLibrary.Sychronization;
using CoreLibrary.Sychronization.Task;
using com.lormenia.panelapp.fragments;
using com.lormenia.panelapp.utils;
using Android.Net;
using Android.Content;

namespace com.lormenia.panelapp.activities
{
    [Activity(Name = "com.lormenia.panelapp.activities.ConsoleActivity")]
    public class ConsoleActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            AndroidUtils.HideTitleBar(this);
            SetContentView(Resource.Layout.ConsoleActivityType);

            AddFragment(new ConsoleNavigationBarFragment(), false, Resource.Id.toolbar_view, true);
            AddFragment(new ConsoleWebViewFragment(), false, true);
        }

        protected override void OnResume()
        {
            base.OnResume();
            EventLogger.AppInfo("App Resumed.");

            // When the brand turns the bar off, it is gone for the whole activity, and
            // HideNavigationBar and ShowNavigationBar check the same flag so they never animate
            // it.
            if (!ConfigService.Brand.VisibilityNavBar)
            {
                FindViewById(Resource.Id.llayNavMenu).Visibility = ViewStates.Gone;
            }

            // Every resume queues both tasks again with the panel id read at that moment.
            string panelId = PanelMobile.Instance.GetService<PanelServerManager>().GetPanelId();
            PanelMobile.Instance.GetService<ISyncTaskService>().AddSyncTask(new RegisterDeviceTask() { PanelId = panelId });
            PanelMobile.Instance.GetService<ISyncTaskService>().AddSyncTask(new UploadPanelistInfoTask { PanelId = panelId });
        }

        protected override void OnPause()
        {
            // Sent before base.OnPause to the ActivityLogPresenter type; with Discard the message
            // is dropped if it cannot be delivered.
            MessageHub.Open.SendMessage(MessageFactory.CreateDismissActivityLog(), MessageDeliverFailAction.Discard, typeof(ActivityLogPresenter));
            base.OnPause();
            EventLogger.AppInfo("App Paused.");
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == AndroidActivityRequestCodes.SurveyFileChooser)
            {
                // A cancelled chooser, or one with no pending callback, goes to the else branch.
                if (resultCode == Result.Ok && GetValueCallBack() != null)
                {
                    var results = data == null ? null : data.Data;
                    // When the result intent carries no Uri, the Uri from GetCapturedMediaFileUri
                    // is used instead, if there is one.
                    if (results == null && GetCapturedMediaFileUri() != null)
                    {
                        results = GetCapturedMediaFileUri();
                    }
                    // The callback is first given a one-element Uri array; if that call throws, it
                    // is given the single Uri instead.
                    try
                    {
                        GetValueCallBack().OnReceiveValue(new Uri[] { results });
                    }
                    catch (System.Exception)
                    {
                        GetValueCallBack().OnReceiveValue(results);
                    }
                }
                else
                {
                    // A cancelled chooser still answers the page, or its file input stays waiting.
                    GetValueCallBack()?.OnReceiveValue(null);
                }
            }
        }

        public override int GetBodyResourceId()
        {
            return Resource.Id.base_layout_root;
        }

        public void HideNavigationBar()
        {
            if (ConfigService.Brand.VisibilityNavBar)
            {
                AnimationFactory.HideMenu((LinearLayout)FindViewById(Resource.Id.llayNavMenu));
            }
        }

        public void ShowNavigationBar()
        {
            if (ConfigService.Brand.VisibilityNavBar)
            {
                AnimationFactory.ShowMenu((LinearLayout)FindViewById(Resource.Id.llayNavMenu));
            }
        }

        public void SetFullScreen(bool fullScreen)
        {
            RelativeLayout view = FindViewById<RelativeLayout>(Resource.Id.base_layout_root);

            // New parameters are built on every call, so leaving full screen resets the bottom
            // margin to zero.
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.MatchParent, 1.0f);

            if (fullScreen)
            {
                // A negative margin extends the body 48 dp past its parent's bottom edge; at a
                // density of 2.0 this is -96 px.
                layoutParams.BottomMargin = (int)AndroidUtils.pxFromDp(this, -48.0f);
            }

            view.LayoutParameters = layoutParams;
        }
    }
}
