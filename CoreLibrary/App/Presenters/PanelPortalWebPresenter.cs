/*
 * Presenter for the main web view that shows the panel portal. It relays hub messages to view
 * events and builds the portal URL from brand config or the selected server. On first launch, when
 * the brand hides server setup, it activates against the brand's built-in server. It also passes
 * pending survey launch items and survey URLs to view callbacks. The IsSurveyInProgress message is
 * answered in place: the view supplies its current URL through the event args, and the result is
 * written back into the message for the sender to read.
 */
using System;
using System.Collections.Generic;
using CoreLibrary.App.Configs;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;

namespace CoreLibrary.App.Presenters
{
    public class PanelPortalWebPresenter : BasePresenter
    {
        AppPrefDataManager _appPrefDataManager;

        public event EventHandler<EventArgs> PushMessageStartSurvey;
        public event EventHandler<EventArgs> ScriptFunctionStartSurveyReceived;
        public event EventHandler<ShowModalEventArgs> ScriptFunctionShowModalReceived;
        public event EventHandler<ShowModalEventArgs> SendLogFail;
        public event EventHandler<IsSurveyInProgressEventArgs> ScriptFunctionIsSurveyInProgress;
        public event EventHandler<EventArgs> CheckForBluetooth;
        public event EventHandler<ActivationEventArgs> ActivationFinished;

        public PanelPortalWebPresenter()
        {
            _appPrefDataManager = new AppPrefDataManager();
        }

        public override void InitializePresenter()
        {
        }

        /// <summary>
        /// Each case raises its event only when a view has subscribed. Unlisted message types are
        /// ignored.
        /// </summary>
        public override void ProcessMessage(Message param)
        {
            switch (param.MessageType)
            {
                case MessageType.PushMessageStartSurvey:
                    {
                        if (PushMessageStartSurvey != null)
                        {
                            PushMessageStartSurvey(this, EventArgs.Empty);
                        }
                    }
                    break;

                case MessageType.ScriptFunctionDisplayModal:
                    {
                        if (ScriptFunctionShowModalReceived != null)
                        {
                            ScriptFunctionShowModalReceived(this, new ShowModalEventArgs()
                            {
                                Message = (string)param.Get(MessageParamKey.ModalMessage)
                            });
                        }
                    }
                    break;

                case MessageType.SendLogFailed:
                    {
                        if (SendLogFail != null)
                        {
                            SendLogFail(this, new ShowModalEventArgs()
                            {
                                Message = (string)param.Get(MessageParamKey.ModalMessage)
                            });
                        }
                    }
                    break;

                case MessageType.ScriptFunctionStartSurvey:
                    {
                        if (ScriptFunctionStartSurveyReceived != null)
                        {
                            ScriptFunctionStartSurveyReceived(this, EventArgs.Empty);
                        }
                    }
                    break;

                case MessageType.ScriptFunctionIsSurveyInProgress:
                    {
                        if (ScriptFunctionIsSurveyInProgress != null)
                        {
                            // The handler must set CurrentUrl before returning; if it leaves it
                            // null, IsSurveyOpen reports false.
                            IsSurveyInProgressEventArgs eventArgs = new IsSurveyInProgressEventArgs();
                            ScriptFunctionIsSurveyInProgress(this, eventArgs);
                            // Overwrites the false default set by MessageFactory, so the sender
                            // can read the answer from the same message object.
                            param.AddParam(MessageParamKey.IsSurveyInProgress, IsSurveyOpen(eventArgs.CurrentUrl));
                        }
                    }
                    break;

                case MessageType.CheckForBluetooth:
                    {
                        if (CheckForBluetooth != null)
                        {
                            CheckForBluetooth(this, EventArgs.Empty);
                        }
                    }
                    break;

                case MessageType.ActivationFinished:
                    {
                        if (ActivationFinished != null)
                        {
                            ActivationFinished(this, new ActivationEventArgs()
                            {
                                ActivationSucceeded = (bool)param.Get(MessageParamKey.IsDeviceActivated)
                            });
                        }
                    }
                    break;
            }
        }

        public string GetPanelPortalBaseUrl()
        {
            AppPref baseUrlPref = _appPrefDataManager.GetPref("appprefkeys_deploymenturl");
            // Returns null when the deployment URL pref has never been stored.
            return baseUrlPref != null ? baseUrlPref.Value : null;
        }

        public string GetPanelPortalUrl()
        {
            // A non-empty brand custom portal URL takes precedence over the server-derived one.
            string serverUrl = ConfigService.Brand.ServerCustomPortalUrl;
            if (string.IsNullOrEmpty(serverUrl))
            {
                PanelServerManager serverManager = PanelMobile.Instance.GetService<PanelServerManager>();
                string panelID = serverManager.GetPanelId();
                string portalCode = serverManager.GetPortalCode();

                // The overload that includes the portal code is used only when a code is stored.
                return string.IsNullOrEmpty(portalCode)
                                                 ? serverManager.GetPanelPortalUrl(panelID)
                                                 : serverManager.GetPanelPortalUrl(panelID, portalCode);
            }

            return serverUrl;
        }

        /// <summary>
        /// A survey counts as open when the current URL does not contain the panel ID, since the
        /// portal's own pages carry it. With panel ID p1, a URL containing /p1/ gives false, and
        /// one without p1 gives true. A null or empty URL gives false.
        /// </summary>
        public bool IsSurveyOpen(string currentUrl)
        {
            if (string.IsNullOrEmpty(currentUrl))
            {
                return false;
            }

            string panelId = PanelMobile.Instance.GetService<PanelServerManager>().GetPanelId();
            return !currentUrl.Contains(panelId);
        }

        public bool ConnectToPanelPortal(Action showProcessingModal)
        {
            // Automatic connection happens only when the brand hides server setup and no
            // connection has been recorded yet. Boolean.Parse accepts only True or False text and
            // throws on anything else.
            if (!ConfigService.Brand.VisibilityServerInit && 
                !Boolean.Parse(_appPrefDataManager.GetPref("appprefkeys_isconnectedonce", false).Value))
            {
                if (showProcessingModal != null)
                {
                    showProcessingModal();
                }

                BrandInfo brand = ConfigService.Brand;
                PanelMobile.Instance.GetService<PanelServerManager>().SetPanelPortal(brand.ServerUrl, brand.ServerPanelId, brand.ServerPortalCode);
                PanelMobile.Instance.GetService<Sychronization.ISyncTaskService>().AddSyncTask(new Sychronization.Task.ActivationTask
                {
                    ActivatedOnLaunch = true
                });
                // Returns true when activation was queued, so the caller knows the processing
                // modal, if one was given, is showing.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each pulled item is logged with its survey ID and invoke method, and the full list, even
        /// when empty, is passed to showModal.
        /// </summary>
        public void ShowSurveyLaunchModal(Action<List<SurveyLaunchItem>> showModal)
        {
            List<SurveyLaunchItem> items = new SurveyLaunchItemDataManager().PullSurveyLaunchItemList();
            foreach (SurveyLaunchItem item in items)
            {
                Logging.EventLogger.AppInfo("ShowSurveyLaunchModal called: SurveyId: " + item.SurveyId + ", InvokeMethod: " + Enum.GetName(typeof(SurveyInvokeMethod), item.InvokeMethod));
            }
            showModal(items);
        }

        public void LaunchSurvey(SurveyLaunchItem item, Action<string> launchSurvey)
        {
            // The launch is logged before the URL is built, so the log entry exists even if
            // SurveyUrlProvider throws.
            Logging.EventLogger.AppInfo("LaunchSurvey called: SurveyId: " + item.SurveyId + ", InvokeMethod: " + Enum.GetName(typeof(SurveyInvokeMethod), item.InvokeMethod));
            string url = SurveyUrlProvider.CreateSurveyUrl(item);
            launchSurvey(url);
        }

        public class ShowModalEventArgs : EventArgs
        {
            public string Title { get; set; }
            public string Message { get; set; }
        }

        public class IsSurveyInProgressEventArgs : EventArgs
        {
            public string CurrentUrl { get; set; }
        }

        public class ActivationEventArgs : EventArgs
        {
            public bool ActivationSucceeded { get; set; }
        }
    }
}
