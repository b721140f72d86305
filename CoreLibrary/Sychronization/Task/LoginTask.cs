/*
 * Logs the panelist in for a panel and stores the returned access token as the authentication
 * ticket. ProcessSync wraps the encrypted token from PanelistManager in a PanelistLoginRequest,
 * sends it with PanelId and throws on any status other than 200. It then passes the payload's
 * AccessToken to SetAuthenticationTicket. Because it derives from BaseSyncTask, not
 * BasePanelistSyncTask, it runs without the panelist-availability check.
 */
using Lormenia.Panel.Mobile.Common.Payload;
using Lormenia.Panel.Mobile.Common.Request;
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.Data;
using CoreLibrary.Http;

namespace CoreLibrary.Sychronization.Task
{
    public class LoginTask : BaseSyncTask
    {
        public string PanelId
        {
            get;
            set;
        }

        public LoginTask()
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
        }

        private void OnTaskSkipped(object sender, SyncTaskEventArgs args)
        {
            var skipReason = args.SkipReason;
        }

        protected override bool CheckProcess()
        {
            return base.CheckProcess();
        }

        protected override void ProcessSync()
        {
            // The token comes from the same PanelistManager service that later receives the new
            // ticket.
            string encryptedLoginInfo = PanelMobile.Instance.GetService<PanelistManager>().GetEncrpytedToken();

            string panelId = PanelId;
            PanelistLoginRequest panelistLoginRequest = new PanelistLoginRequest();
            panelistLoginRequest.EncryptedLoginInfo = encryptedLoginInfo;

            using (IHttpRequest request = HttpRequestFactory.Login(panelId, panelistLoginRequest))
            using (IHttpResponse response = request.GetResponse())
            {
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    throw new PanelMobileSynchronizationException(response.GetErrorMessage("Failed to login"), response.StatusCode);
                }

                // The ticket is replaced only after a 200 response; on failure the stored ticket
                // is left as it was.
                PanelistLoginPayload panelistLoginPayload = response.ReadAsJson<PanelistLoginPayload>();
                //Update the Authentication ticket
                PanelMobile.Instance.GetService<PanelistManager>().SetAuthenticationTicket(panelistLoginPayload.AccessToken);
                EventLogger.AppInfo("[Login] Panelist logged in");
            }

        }
    }
}
