/*
 * Registers the device with the server for a panel, sending hardware, app and push details.
 * CheckProcess allows the run only when PanelistManager gives a panelist ID above zero.
 * CreateDeviceRequest builds the request, and its panelist fields depend on whether an
 * authentication ticket exists. Any status other than 200 throws.
 */
using Lormenia.Panel.Mobile.Common.Payload;
using Lormenia.Panel.Mobile.Common.Request;
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.Http;

namespace CoreLibrary.Sychronization.Task
{
    public class RegisterDeviceTask : BasePanelistSyncTask
    {
        /// <summary>
        /// Sent only when there is no authentication ticket.
        /// </summary>
        private const string CustomToken = "YOUR_CUSTOM_TOKEN";

        public string PanelId
        {
            get;
            set;
        }

        public RegisterDeviceTask()
            : base()
        {
            TaskErrored += OnTaskErrored;
            TaskSkipped += OnTaskSkipped;
        }

        /// <summary>
        /// Replaces the panelist-availability check of BasePanelistSyncTask and does not call the
        /// base checks. A positive ID is the only condition: for example, an ID of 0 or -1 skips
        /// the task.
        /// </summary>
        protected override bool CheckProcess()
        {
            PanelistManager panelistManager = new PanelistManager();
            int panelistId = panelistManager.GetPanelistId();
            return panelistId > 0;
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

        protected override void ProcessSync()
        {
            DeviceUpdateRequest deviceUpdateRequest = CreateDeviceRequest();

            //Request
            using (IHttpRequest request = HttpRequestFactory.RegisterDevice(PanelId, deviceUpdateRequest))
            using (IHttpResponse response = request.GetResponse())
            {
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    throw new PanelMobileSynchronizationException(response.GetErrorMessage("Failed to register device"), response.StatusCode);
                }
                EventLogger.AppInfo("[RegisterDevice] Device registered");
            }
        }

        private DeviceUpdateRequest CreateDeviceRequest()
        {
            //Device Info
            IDeviceManager deviceManager = PanelMobile.Instance.GetService<IDeviceManager>();

            //Device Update Request
            DeviceUpdateRequest deviceUpdateRequest = new DeviceUpdateRequest();
            deviceUpdateRequest.AppBrandId = deviceManager.AppBrandId;
            deviceUpdateRequest.AppVersion = deviceManager.AppVersion;
            deviceUpdateRequest.HardwareId = deviceManager.DeviceId;
            // Model names are cut to their first 25 characters; for example, a 30-character model
            // sends only the first 25.
            deviceUpdateRequest.PlatformModel = deviceManager.Model.Length > 25 ? deviceManager.Model.Substring(0, 25) : deviceManager.Model;
            deviceUpdateRequest.PlatformOs = deviceManager.OS;
            deviceUpdateRequest.PlatformType = deviceManager.PlatformType;

            //Authentication Ticket
            PanelistManager panelistManager = new PanelistManager();
            // Without a ticket, the request carries the panelist ID plus CustomToken. With a
            // ticket, both are blanked to ID 0 and an empty token.
            if (string.IsNullOrEmpty(panelistManager.GetAuthenticationTicket()))
            {
                deviceUpdateRequest.PanelistId = panelistManager.GetPanelistId();
                deviceUpdateRequest.CustomToken = CustomToken;
            }
            else
            {
                deviceUpdateRequest.PanelistId = 0;
                deviceUpdateRequest.CustomToken = "";
            }

            //Push Token
            string pushId = !string.IsNullOrEmpty(deviceManager.PushRegistrationId) ? "v2-fb-" + deviceManager.PushRegistrationId : string.Empty;
            // A non-empty push registration ID is sent with the "v2-fb-" prefix; with none, the
            // push ID is an empty string.
            deviceUpdateRequest.PushId = pushId;

            return deviceUpdateRequest;
        }
    }
}
