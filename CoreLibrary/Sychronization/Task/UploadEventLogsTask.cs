/*
 * Uploads stored event logs to the server in batches over Wi-Fi only. ProcessSync fetches up to 50
 * logs, converts each one into the server's event log model, wraps them with device details, posts
 * them, deletes them locally and then queues a new instance of this task for the next batch. A
 * response other than OK throws before the delete and the requeue, so the logs stay stored for a
 * later run. Errors raised by the task are written to the event logger through the TaskErrored
 * handler.
 */
using System.Collections.Generic;
using System.Linq;
using Lormenia.Capi.Mobile.Common;
using Lormenia.Capi.Mobile.Common.Model;
using Lormenia.Capi.Mobile.Common.Payloads;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using CoreLibrary.App;
using CoreLibrary.App.Logging;
using CoreLibrary.Http;
using HttpRequestFactory = CoreLibrary.Sychronization.HttpRequestFactory;

using CommonConstants = Lormenia.Capi.Mobile.Common.CommonConstants;
using CoreEventLogCategory = Lormenia.Panel.Mobile.Common.CommonConstants.EventLogCategory;
using CoreEventLogType = Lormenia.Panel.Mobile.Common.CommonConstants.EventLogType;
using CoreLibraryEventLog = CoreLibrary.Data.Model.EventLog;
using CommonLibraryPlatformType = Lormenia.Panel.Mobile.Common.CommonConstants.PlatformType;

using Newtonsoft.Json;

namespace CoreLibrary.Sychronization.Task
{    
    public class UploadEventLogsTask : BaseSyncTask
    {
        /// <summary>
        /// This value is sent as the self-completion header on every upload request.
        /// </summary>
        private const string EventLogUploadToken = "EVENT_LOG_UPLOAD_TOKEN_PLACEHOLDER";
        private const string XLormeniaSelfCompletionToken = "X-Lormenia-Selfcompletiontoken";
        private const string EuroServerHost = "https://rest.euro.example";
        /// <summary>
        /// The largest number of logs fetched and sent in one request.
        /// </summary>
        private const int MaxUploadCount = 50;

        EventLogDataManager eventLogDataManager;
        IDeviceManager deviceManager;

        public override SyncConnectionFilter ConnectionFilter
        {
            get { return SyncConnectionFilter.WifiOnly; }
        }

        public UploadEventLogsTask() : base()
        {
            TaskErrored += OnTaskErrored;
            TaskSkipped += OnTaskSkipped;
            eventLogDataManager = new EventLogDataManager();
            deviceManager = PanelMobile.Instance.GetService<IDeviceManager>();
        }

        private void OnTaskStarted(object sender, SyncTaskEventArgs args)
        {
            
        }

        private void OnTaskErrored(object sender, SyncTaskEventArgs args)
        {
            // Logs the sync error with the sender's text and the task's info dictionary.
            EventLogger.SyncError(sender.ToString(), GetInfoDictionary(), args);
        }

        private void OnTaskSkipped(object sender, SyncTaskEventArgs args)
        {
            var reason = args.SkipReason;
        }

        protected override bool CheckProcess()
        {
            return base.CheckProcess();
        }

        protected override void ProcessSync()
        {
            int uploadId = 0;
            // Fetches up to MaxUploadCount logs, passing 0 as the first argument.
            var eventLogs = eventLogDataManager.GetEventLogs(uploadId, MaxUploadCount);
            if(eventLogs.Count > 0)
            {
                // The upload comes before the delete, so a thrown upload error leaves the batch
                // stored.
                UploadEventLogs(PackEventLogs(eventLogs));                
                // The Id of the last log, in the order GetEventLogs returned them, is the value
                // handed to DeleteEventLogs.
                uploadId = eventLogs.Last().Id;
                eventLogDataManager.DeleteEventLogs(uploadId);

                var syncTaskService = PanelMobile.Instance.GetService<ISyncTaskService>();
                // Each batch runs as its own queued task instead of a loop here. The chain ends
                // when a fetch returns no logs.
                syncTaskService.AddSyncTask(new UploadEventLogsTask());
            }
        }

        private void UploadEventLogs(MobileEventLogs mobileEventLogs)
        {
            using (var request = HttpRequestFactory.UploadEventLogs(EuroServerHost, mobileEventLogs))
            {
                // The header has to be set before GetResponse sends the request. The request and
                // the response are both disposed by their using blocks.
                request.SetHeader(XLormeniaSelfCompletionToken, EventLogUploadToken);
                using(var response = request.GetResponse())
                {
                    // Any status except 200 OK, including other 2xx codes, throws with the
                    // server's error message and status code.
                    if (response.StatusCode != System.Net.HttpStatusCode.OK)
                        throw new PanelMobileSynchronizationException(response.GetErrorMessage("Failed to upload event logs"), response.StatusCode);
                }
            }
        }

        private MobileEventLogs PackEventLogs(IList<CoreLibraryEventLog> eventLogs)
        {
            var mLogs = new List<MobileEventLog>();
            foreach (var log in eventLogs)
            {
                mLogs.Add(ConvertLog(log));
            }

            // Device details are read from the device manager once per batch and shared by every
            // log in it.
            var mobileEventInfo = new MobileEventLogs()
            {
                AppName = deviceManager.AppName,
                AppVersion = deviceManager.AppVersion,
                OsVersion = deviceManager.OS,
                PlatformType = MapPlatformType(deviceManager.PlatformType),
                DeviceModel = deviceManager.Model,
                DeviceId = deviceManager.DeviceId,
                ConnectionType = deviceManager.ConnectionStatus.ConnectionType.ToString(),
                EventLogs = mLogs
            };

            return mobileEventInfo;
        }

        private MobileEventLog ConvertLog(CoreLibraryEventLog log)
        {
            var mLog = new MobileEventLog()
            {
                Message = log.Message,
                Category = MapCategory(log.Category),
                Type = MapType(log.Type),
                Prperties = JsonConvert.DeserializeObject<Dictionary<string, string>>(log.Properties),
                Exception = log.Exception,
                Created = ConvertCreatedTimeToServerLogFormat(log.Created.ToUniversalTime())
            };
            return mLog;
        }        

        private string ConvertCreatedTimeToServerLogFormat(System.DateTime created)
        {
            // For example, a UTC time of 14:05:09.123 ends in T14:05:09.123Z, with milliseconds
            // always written as three digits.
            return string.Format("{0:yyyy-MM-ddTHH:mm:ss.fffZ}", created);
        }

        private CommonConstants.PlatformType MapPlatformType(CommonLibraryPlatformType platformType)
        {
            CommonConstants.PlatformType constant;
            // iOS and Android map to the same names; every other platform becomes Unknown.
            switch (platformType)
            {
                case CommonLibraryPlatformType.iOS:
                    constant = CommonConstants.PlatformType.iOS; 
                    break;
                case CommonLibraryPlatformType.Android:
                    constant = CommonConstants.PlatformType.Android;
                    break;
                default:
                    constant = CommonConstants.PlatformType.Unknown;
                    break;
            }
            return constant;
        }

        private CommonConstants.EventLogCategory MapCategory(CoreEventLogCategory category)
        {
            switch (category)
            {
                case CoreEventLogCategory.Connectivity:
                    return CommonConstants.EventLogCategory.Connectivity;
                case CoreEventLogCategory.DeviceManager:
                    // DeviceManager is the one category that changes name and becomes
                    // DeviceControl. Categories that are not listed become Unknown.
                    return CommonConstants.EventLogCategory.DeviceControl;
                case CoreEventLogCategory.GeoLocation:
                    return CommonConstants.EventLogCategory.GeoLocation;
                default:
                    return CommonConstants.EventLogCategory.Unknown;
            }
        }

        private CommonConstants.EventLogType MapType(CoreEventLogType type)
        {
            // Only Error keeps its type; every other type is sent as Info.
            if (type == CoreEventLogType.Error)
                return CommonConstants.EventLogType.Error;
            else
                return CommonConstants.EventLogType.Info;
        }
    }
}
