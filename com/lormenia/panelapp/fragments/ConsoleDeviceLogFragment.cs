/*
 * Shows the device's event log in a list and lets the navigation bar upload it. When the view is
 * built, it tells the navigation bar fragment to switch to device-log mode, registers with the
 * message hub, leaves full screen and binds the presenter's logs to the list. A send-device-log
 * message queues an upload sync task and pops this fragment off the back stack. The presenter can
 * also close the screen or show a modal alert, and both of those are posted to the UI thread
 * through PostUi.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using com.lormenia.panelapp.activities;
using com.lormenia.panelapp.utils;
using CoreLibrary.App;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.App.Presenters;
using CoreLibrary.Data.Model;
using CoreLibrary.Sychronization;
using CoreLibrary.Sychronization.Task;
using Lormenia.Panel.Mobile.Common;
using System;
using Message = CoreLibrary.App.MessageSystem.Message;
using System.Collections.Generic;

namespace com.lormenia.panelapp.fragments
{
    public class ConsoleDeviceLogFragment : BasePresenterFragment<ActivityLogPresenter>,
                                            IMessageReceiver
    {
        public override string CustomTag => "ConsoleDeviceLogFragment";

        public override int LayoutId => Resource.Layout.console_logging;

        protected override void InitContentView(View mainView, LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The message is addressed by type to ConsoleNavigationBarFragment alone, and Discard
            // is given as the action to take if delivery fails.
            MessageHub.Open.SendMessage(AndroidMessageFactory.CreateNavigationBarShowDeviceLogging(),
                                        MessageDeliverFailAction.Discard,
                                        typeof(ConsoleNavigationBarFragment));

            // Without this registration ProcessMessage would never see the send-device-log message
            // that the navigation bar raises.
            MessageHub.Open.RegisterReceiver(this, false);

            ((ConsoleActivity)Activity).SetFullScreen(false);

            var lvLogList = mainView.FindViewById<ListView>(Resource.Id.lv_log_list);
            // The adapter keeps the list returned here and reads each row from it by position, so
            // GetEventLogs is called only once per view creation.
            lvLogList.Adapter = new ActivityLogListAdapter(Activity, Presenter.GetEventLogs());
        }

        public void ProcessMessage(Message param)
        {
            // Every other message type reaching this receiver is ignored.
            if (param.MessageType == MessageType.AndroidNavigationBarSendDeviceLog)
            {
                // The upload is only queued as a sync task, and the fragment pops itself right
                // away without waiting for the upload to finish.
                PanelMobile.Instance.GetService<ISyncTaskService>().AddSyncTask(new UploadEventLogsTask());
                FragmentHandler.PopBackStack();
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Subscribing in OnCreate rather than InitContentView attaches each handler once per
            // fragment instance, even if the view is rebuilt.
            Presenter.DismissActivityLogView += OnDismissActivityLog;
            Presenter.ScriptFunctionShowModalReceived += OnShowModal;
        }

        private void OnDismissActivityLog(object sender, EventArgs e)
        {
            // The presenter raises this event, so the back-stack pop is posted to the UI thread,
            // where fragment transactions run.
            PostUi(() =>
                {
                    FragmentHandler.PopBackStack();
                });
        }

        private void OnShowModal(object sender, ActivityLogPresenter.ShowEventLogModalEventArgs e)
        {
            PostUi(() =>
                {
                    AndroidUtils.ShowAlert(Activity, e.Message, CoreLibrary.App.AlertTrack.AlertTrackType.Message);
                });
        }

        #region Adapters

        /// <summary>
        /// Renders one log per row, with a background that depends on the log type. GetItemId
        /// returns the position, so item ids follow list order and are not tied to particular logs.
        /// </summary>
        private class ActivityLogListAdapter : ArrayAdapter<EventLog>
        {
            private readonly Android.Content.Context _context;
            private readonly IList<EventLog> _itemList;

            public ActivityLogListAdapter(Android.Content.Context context, IList<EventLog> itemList)
                : base(context, Resource.Layout.lv_log_item, itemList)
            {
                _itemList = itemList;
                _context = context;
            }

            public override long GetItemId(int position)
            {
                return position;
            }

            /// <summary>
            /// Count comes straight from the stored list, matching the indexing done in
            /// GetCustomView.
            /// </summary>
            public override int Count => _itemList.Count;

            /// <summary>
            /// Drop-down rows and normal rows share one renderer.
            /// </summary>
            public override View GetDropDownView(int position, View convertView, ViewGroup parent)
            {
                return GetCustomView(position, convertView, parent);
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                return GetCustomView(position, convertView, parent);
            }

            private View GetCustomView(int position, View convertView, ViewGroup parent)
            {
                var inflater = (LayoutInflater)_context.GetSystemService(Android.Content.Context.LayoutInflaterService);

                // A recycled row is reused when the list supplies one; otherwise a new row is
                // inflated without attaching it to the parent, because the list adds it itself.
                var view = convertView ?? inflater.Inflate(Resource.Layout.lv_log_item, parent, false);

                var log = _itemList[position];

                var txtTime = view.FindViewById<TextView>(Resource.Id.txt_item_time);
                // This gives text such as "[<short date> <long time>]", and both parts follow the
                // current culture's date and time formats.
                txtTime.Text = string.Format("[{0} {1}]", log.Created.ToShortDateString(), log.Created.ToLongTimeString());

                var txtMessage = view.FindViewById<TextView>(Resource.Id.txt_item_message);
                txtMessage.Text = log.Message;

                var txtDivider = view.FindViewById<TextView>(Resource.Id.txt_item_divider);
                // The divider is hidden for every row.
                txtDivider.Visibility = ViewStates.Gone;

                // Both branches set a background, so a recycled row that showed an error never
                // keeps the error background when it is reused for a plain message.
                if (log.Type == CommonConstants.EventLogType.Error)
                {
                    view.SetBackgroundResource(Resource.Drawable.log_error_background);
                }
                else
                {
                    view.SetBackgroundResource(Resource.Drawable.log_message_background);
                }

                return view;
            }
        }

        #endregion
    }
}
