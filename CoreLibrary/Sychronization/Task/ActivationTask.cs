/*
 * Activates the device with the server in up to three attempts. It saves the resulting deployment
 * URL as a preference, then announces success or failure through the message hub. ProcessSync
 * loops over Activate. Activate reads the Location header of the activation response, falls back
 * to the panel server URL when that header is empty, trims one trailing slash, saves the URL and
 * reports true. The error handler reports false. The skip handler reports false only when the skip
 * is for lack of connection. ActivatedOnLaunch chooses which presenter gets the finished message
 * and whether an undelivered one is kept.
 */
using Lormenia.Panel.Mobile.Common.Payload;
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.App.Presenters;
using CoreLibrary.Data;
using CoreLibrary.Http;
using System;
using System.Net;

namespace CoreLibrary.Sychronization.Task
{
    public class ActivationTask : BaseSyncTask
    {
        /// <summary>
        /// Get Whether to execute when the APP starts
        /// </summary>
        public bool ActivatedOnLaunch { get; set; }

        public ActivationTask()
            : base()
        {
            TaskErrored += OnTaskErrored;
            TaskSkipped += OnTaskSkipped;
        }

        private void OnTaskStarted(object sender, SyncTaskEventArgs args)
        {

        }

        private void OnTaskErrored(object sender, SyncTaskEventArgs args)
        {
            EventLogger.SyncError(sender.ToString(), GetInfoDictionary(), args);
            NotifyFinished(false);
        }

        private void OnTaskSkipped(object sender, SyncTaskEventArgs args)
        {
            // Other skip reasons send no activation-finished message at all.
            if (args.SkipReason == SyncSkipReason.NoConnection)
            {
                NotifyFinished(false);
            }
        }

        protected override void ProcessSync()
        {
            // Three attempts in total. After the first and second failures the loop retries at
            // once with no delay, and the third failure rethrows out of ProcessSync.
            int retries = 0;
            int maxRetries = 3;
            while (true)
            {
                try
                {
                    Activate();
                    break;
                }
                catch (Exception ex)
                {
                    retries++;
                    EventLogger.AppInfo(string.Format("[Activation] Device activation failed, attempt {0} of {1}", retries, maxRetries));
                    if (retries == maxRetries)
                        throw ex;
                }
            }
        }

        private void Activate()
        {
            // Starts empty so that a Location header that is null or empty triggers the fallback
            // to the panel server URL below.
            string currentPanelUrl = "";
            using (IHttpRequest request = HttpRequestFactory.Activate())
            using (IHttpResponse response = request.GetResponse())
            {
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    throw new PanelMobileSynchronizationException(response.GetErrorMessage("Failed to receive deployment url"), response.StatusCode);
                }
                //Redirect Location
                currentPanelUrl = response.GetHeader("Location");
            }

            AppPrefDataManager apm = new AppPrefDataManager();
            if (string.IsNullOrEmpty(currentPanelUrl))
            {
                currentPanelUrl = PanelMobile.Instance.GetService<PanelServerManager>().GetPanelServerUrl();
            }

            // Only one trailing slash is removed; for example, a URL ending in "/panel/" is saved
            // ending in "/panel".
            if (currentPanelUrl.EndsWith("/"))
                currentPanelUrl = currentPanelUrl.Substring(0, currentPanelUrl.Length - 1);

            apm.SetPref("appprefkeys_deploymenturl", currentPanelUrl);

            // Success is announced only after the preference is saved. A failure earlier in
            // Activate sends no true message, and only the third failure can lead to the false
            // one.
            NotifyFinished(true);
            EventLogger.AppInfo("[Activation] Device activated");
        }

        private void NotifyFinished(bool result)
        {
            // On launch, PanelPortalWebPresenter receives the message and an undelivered one is
            // kept in memory. Otherwise PanelInitPresenter receives it and an undelivered one is
            // discarded.
            if (ActivatedOnLaunch)
            {
                MessageHub.Open.SendMessage(MessageFactory.CreateActivationFinished(result), MessageDeliverFailAction.SaveOnMemory, typeof(PanelPortalWebPresenter));
            }
            else
            {
                MessageHub.Open.SendMessage(MessageFactory.CreateActivationFinished(result), MessageDeliverFailAction.Discard, typeof(PanelInitPresenter));
            }
        }

    }
}
