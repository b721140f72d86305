/*
 * Presenter for the activity-log screen. It loads the displayable event logs on construction and
 * relays hub messages to view events. ScriptFunctionDisplayModal becomes
 * ScriptFunctionShowModalReceived, carrying the modal text, and DismissActivityLog becomes
 * DismissActivityLogView. Every other message type is ignored.
 */
using System;
using System.Collections.Generic;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;

namespace CoreLibrary.App.Presenters
{
    public class ActivityLogPresenter : BasePresenter
    {
        EventLogDataManager _eventLogDataManager;
        IList<EventLog> _eventLogs;

		private const int LogEntriesToCleanUpInDays = 7;

        public event EventHandler<EventArgs> DismissActivityLogView;
        public event EventHandler<ShowEventLogModalEventArgs> ScriptFunctionShowModalReceived;

        public override void InitializePresenter()
        {
        }

        public override void ProcessMessage(Message param)
        {
            switch (param.MessageType)
            {
                case MessageType.ScriptFunctionDisplayModal:
                    {
                        // With no subscriber, the message is dropped; it is not kept for later.
                        if (ScriptFunctionShowModalReceived != null)
                        {
                            ScriptFunctionShowModalReceived(this, new ShowEventLogModalEventArgs()
                            {
                                Message = (string)param.Get(MessageParamKey.ModalMessage)
                            });
                        }
                    }
                    break;

                case MessageType.DismissActivityLog:
                    {
                        if (DismissActivityLogView != null)
                        {
                            DismissActivityLogView(this, EventArgs.Empty);
                        }
                    }
                    break;
            }
        }


        public ActivityLogPresenter()
        {
            _eventLogDataManager = new EventLogDataManager();
            _eventLogs = new List<EventLog>();
            // Loads in the constructor, so the list is a snapshot. Call PopuplateEventLogs again
            // to pick up records logged later.
            PopuplateEventLogs();
        }

        /// <summary>
        /// Returns the presenter's own list instance, which PopuplateEventLogs replaces rather than
        /// updates.
        /// </summary>
        public IList<EventLog> GetEventLogs()
        {
            return _eventLogs;
        }

        public void PopuplateEventLogs()
        {
            _eventLogs = _eventLogDataManager.GetDisplayableEventLogs();
        }     

        public class ShowEventLogModalEventArgs : EventArgs
        {
            public string Title { get; set; }
            public string Message { get; set; }
        }
    }
}
