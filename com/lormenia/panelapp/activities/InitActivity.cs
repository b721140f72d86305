/*
 * Entry screen that shows the app version and the site intro fragment, or goes straight to the
 * console when the brand hides server initialisation.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using com.lormenia.panelapp.fragments;
using com.lormenia.panelapp.utils;
using CoreLibrary.App;
using CoreLibrary.App.Configs;
using CoreLibrary.App.Logging;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.App.Presenters;
using CoreLibrary.Http;
using Java.Lang;
using Exception = System.Exception;

namespace com.lormenia.panelapp.activities
{
    [Activity(Name = "com.lormenia.panelapp.activities.InitActivity")]
    public class InitActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The redirect happens before SetContentView, and the return skips all layout setup
            // for this activity.
            if (!ConfigService.Brand.VisibilityServerInit)
            {
                AndroidUtils.StartNewActivity(this, typeof(ConsoleActivity), true);
                return;
            }

            AndroidUtils.HideTitleBar(this);
            SetContentView(Resource.Layout.InitActivityType);

            // Set version
            var presenter = new PanelInitPresenter();
            FindViewById<TextView>(Resource.Id.tvVersion).Text = presenter.GetVersionString();

            // The activity itself is passed as the scroll view's touch listener.
            FindViewById<ScrollView>(Resource.Id.streamSiteIntro_containerRoot)
                .SetOnTouchListener(this);

            // The intro fragment is added without a container id.
            AddFragment(new InitSiteIntroFragment(), false, true);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        public override int GetBodyResourceId()
        {
            return Resource.Id.loginActivity_body_container;
        }
    }
}
