/*
 * Tests the core background services on the platform started by CorePlatform.Start: the sync task
 * queue, the scheduled job service, the message hub and the alert batch service. Services are
 * fetched from PanelMobile.Instance, and their Start methods are called through
 * CorePlatform.OutsideTestContext. Assertions then poll with CorePlatform.WaitFor instead of
 * waiting on a signal. RecordingTask is the probe for the sync test. Its state is static and
 * shared across instances, so the test clears Ran before queueing tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreLibrary;
using CoreLibrary.App;
using CoreLibrary.App.AlertTrack;
using CoreLibrary.App.MessageSystem;
using CoreLibrary.App.Presenters;
using CoreLibrary.Data;
using CoreLibrary.Data.Model;
using CoreLibrary.Scheduler;
using CoreLibrary.Sychronization;
using CoreLibrary.Sychronization.Task;
using Xunit;

namespace PanelApp.Tests.Core
{
    public class ServiceTests
    {
        /// <summary>
        /// A sync task that records its Name and snapshots the status of every queued task. A task
        /// named "fail" throws after recording, which drives the queue's error path.
        /// </summary>
        public class RecordingTask : BaseSyncTask
        {
            /// <summary>
            /// Shared by all instances. Adds are locked on the list itself because tasks run off
            /// the test thread.
            /// </summary>
            public static readonly List<string> Ran = new List<string>();
            /// <summary>The queue's statuses as the last task to run saw them.</summary>
            public static string Statuses;
            public string Name { get; set; }
            public SyncConnectionFilter Filter { get; set; }
            /// <summary>
            /// Null unless Filter is set. The test uses GprsOnly and WifiOnly to see which tasks
            /// run on the default test connection.
            /// </summary>
            public override SyncConnectionFilter ConnectionFilter => Filter;
            protected override void ProcessSync()
            {
                Statuses = string.Join(",", new SyncTaskInfoDataManager().GetSyncTaskInfos().Select(i => i.Status));
                lock (Ran) Ran.Add(Name);
                if (Name == "fail") throw new InvalidOperationException("fail");
            }
        }

        [Fact]
        public void SyncQueueRunsTasksInOrderAppliesFiltersAndSkipsOffline()
        {
            var platform = CorePlatform.Start();
            // Registers RecordingTask under SyncTaskType.Login for this test only. The finally
            // block resets the mapper even when an assertion fails.
            SyncTaskTypeMapper.Mapper.Override(typeof(RecordingTask), SyncTaskType.Login);
            try
            {
                RecordingTask.Ran.Clear();
                var sync = PanelMobile.Instance.GetService<ISyncTaskService>();
                var infos = new SyncTaskInfoDataManager();
                sync.AddSyncTask(new RecordingTask { Name = "a" });
                // The returned id is used later to check that the errored task's info is removed.
                var failing = sync.AddSyncTask(new RecordingTask { Name = "fail" });
                // Expected not to run. Ran ends as a, fail, b, so the default connection satisfies
                // WifiOnly but not GprsOnly.
                sync.AddSyncTask(new RecordingTask { Name = "cell only", Filter = SyncConnectionFilter.GprsOnly });
                sync.AddSyncTask(new RecordingTask { Name = "b", Filter = SyncConnectionFilter.WifiOnly });
                Assert.Equal(4, infos.GetSyncTaskInfos(SyncTaskStatus.Ready).Count);
                CorePlatform.OutsideTestContext(sync.Start);
                Assert.True(CorePlatform.WaitFor(() => RecordingTask.Ran.Count == 3 && !infos.HasSyncTask(SyncTaskStatus.Ready)));
                Assert.Equal(new[] { "a", "fail", "b" }, RecordingTask.Ran);
                // This snapshot is taken by b, the last task to run: a is Finished, fail is
                // Errored, "cell only" is Finished although it never ran, and b itself is still in
                // Progress.
                Assert.Equal("Finished,Errored,Finished,Progress", RecordingTask.Statuses);
                Assert.True(CorePlatform.WaitFor(() => infos.GetSyncTaskInfo(failing) == null));

                // With the device offline, a task added after Start is marked Finished without its
                // ProcessSync running.
                platform.Device.ConnectionStatus = new ConnectionInfo { IsOnline = false };
                var offline = sync.AddSyncTask(new RecordingTask { Name = "offline" });
                Assert.True(CorePlatform.WaitFor(() => infos.GetSyncTaskInfo(offline).Status == SyncTaskStatus.Finished));
                Assert.DoesNotContain("offline", RecordingTask.Ran);
            }
            finally
            {
                SyncTaskTypeMapper.Mapper.Reset();
            }
        }

        [Fact]
        public void ScheduledJobsRunWhenDueRecurringOnesAreRescheduledOneShotsDeleted()
        {
            CorePlatform.Start();
            var scripts = new LocationTriggerScriptDataManager();
            // One history row is 31 days old and one is 1 day old. After the cleanup job runs,
            // only location 2's row is expected to remain.
            scripts.InsertLocationTriggerScripting(new LocationTriggerScriptHistory { LocationId = 1, Created = DateTime.Now.AddDays(-31).Ticks });
            scripts.InsertLocationTriggerScripting(new LocationTriggerScriptHistory { LocationId = 2, Created = DateTime.Now.AddDays(-1).Ticks });
            // Its SurveyId s1 is what the launch item queued by the start-survey job is expected
            // to carry.
            new LocationDataManager().SetLocation(new Location { LocationId = 5, SurveyId = "s1" });

            var jobs = PanelMobile.Instance.GetService<IScheduledJobService>();
            // Runs on a worker with a 5-second limit, so a hang fails the test instead of blocking
            // it.
            Assert.True(System.Threading.Tasks.Task.Run(jobs.StopAndWait).Wait(5000), "stopping a service that never started returns");
            var data = new ScheduledJobDataManager();
            // A job that is already due and whose Content is incomplete JSON. The service is
            // expected to delete it.
            data.InsertJobInfoIfNotExist(new ScheduledJobInfo { JobId = "unreadable", Type = ScheduledJobType.ScriptFunctionStartSurvey, Content = "{", NextRunTime = DateTime.Now.AddDays(-1) });
            jobs.AddScheduledJob(ScheduledJobInfoFactory.CreateCleanUpLocationScriptHistoryJob());
            jobs.AddScheduledJob(ScheduledJobInfoFactory.CreateScriptFunctionStartSurveyJob("m", 0, 0, "q", 5, SurveyLaunchType.Panel, ""));
            CorePlatform.OutsideTestContext(jobs.Start);

            // The one-shot start-survey job is deleted once it has run.
            Assert.True(CorePlatform.WaitFor(() => data.GetJobInfo(ScheduledJobId.ScriptFunctionStartSurvey) == null));
            Assert.Null(data.GetJobInfo("unreadable"));
            // The recurring cleanup job is rescheduled more than 23 hours ahead.
            Assert.True(CorePlatform.WaitFor(() => data.GetJobInfo(ScheduledJobId.CleanUpLocationTriggerScriptHistoryCleanUp).NextRunTime > DateTime.Now.AddHours(23)));
            Assert.Equal(2, scripts.GetLastLocationTrigger(0).LocationId);
            Assert.Null(scripts.GetLastLocationTrigger(1));
            // This test did not add UploadEventLogs, yet its job info is expected to exist with a
            // next run more than 59 minutes away.
            Assert.True(data.GetJobInfo(ScheduledJobId.UploadEventLogs).NextRunTime > DateTime.Now.AddMinutes(59));
            Assert.Equal("s1", new SurveyLaunchItemDataManager().PullSurveyLaunchItemList().Single().SurveyId);
        }

        /// <summary>
        /// Records the type of each message delivered to it.
        /// </summary>
        class Receiver : BasePresenter
        {
            public readonly List<MessageType> Received = new List<MessageType>();
            public override void InitializePresenter() { }
            public override void ProcessMessage(Message param) => Received.Add(param.MessageType);
        }

        [Fact]
        public void MessageHubDeliversKeepsOrDiscards()
        {
            CorePlatform.Start();
            var hub = MessageHub.Open;
            var receiver = new Receiver();
            // Receiver is not registered yet, so SaveOnMemory keeps the message. The same message
            // type is sent twice, yet registration delivers it only once.
            hub.SendMessage(MessageFactory.CreateCheckForBluetooth(), MessageDeliverFailAction.SaveOnMemory, typeof(Receiver));
            hub.SendMessage(MessageFactory.CreateCheckForBluetooth(), MessageDeliverFailAction.SaveOnMemory, typeof(Receiver));
            hub.SendMessage(MessageFactory.CreateDismissActivityLog(), MessageDeliverFailAction.SaveOnMemory, typeof(Receiver));
            // With Discard and no registered receiver, this message is lost.
            hub.SendMessage(MessageFactory.CreatePushMessageStartSurvey(), MessageDeliverFailAction.Discard, typeof(Receiver));
            // Removes the kept DismissActivityLog, so it is never delivered.
            hub.DeleteMemoryMessage(MessageType.DismissActivityLog, typeof(Receiver));
            receiver.RegisterMessageSystem(true);
            Assert.Equal(new[] { MessageType.CheckForBluetooth }, receiver.Received);

            // Delivered at once while the receiver is registered.
            hub.SendMessage(MessageFactory.CreateActivationFinished(true), MessageDeliverFailAction.Discard, typeof(Receiver));
            receiver.UnregisterMessageSystem(true);
            // Sent after unregistering, with Discard, so it never arrives.
            hub.SendMessage(MessageFactory.CreateDismissActivityLog(), MessageDeliverFailAction.Discard, typeof(Receiver));
            Assert.Equal(new[] { MessageType.CheckForBluetooth, MessageType.ActivationFinished }, receiver.Received);
        }

        /// <summary>
        /// A minimal INativeAlert whose Shown flag tells whether the batch service currently shows
        /// it.
        /// </summary>
        class Alert : INativeAlert
        {
            public bool Shown;
            public bool IsDisplayed() => Shown;
            public void ShowAlertTrack() => Shown = true;
            public void HideAlertTrack() => Shown = false;
        }

        [Fact]
        public void AlertBatchShowsOneAtATimeAndSystemAlertsDoNotReplaceOthers()
        {
            CorePlatform.Start();
            var alerts = PanelMobile.Instance.GetService<AlertBatchService>();
            CorePlatform.OutsideTestContext(alerts.StartService);
            Alert triggering = new Alert(), system = new Alert(), message = new Alert(), push = new Alert();
            // Triggering is queued ahead of System and is shown first.
            alerts.BatchAlert(new List<AlertTrackItem> { new AlertTrackItem(triggering, AlertTrackType.Triggering), new AlertTrackItem(system, AlertTrackType.System) });
            Assert.True(CorePlatform.WaitFor(() => triggering.Shown));
            // A System alert is expected not to displace the alert on screen. The sleep gives the
            // service time to act before the test checks that it did not.
            alerts.BatchAlert(new AlertTrackItem(system, AlertTrackType.System));
            System.Threading.Thread.Sleep(1500);
            Assert.False(system.Shown);
            // After Message and Push are queued, Push ends up shown while Triggering and Message
            // are hidden.
            alerts.BatchAlert(new List<AlertTrackItem> { new AlertTrackItem(message, AlertTrackType.Message), new AlertTrackItem(push, AlertTrackType.Push) });
            Assert.True(CorePlatform.WaitFor(() => push.Shown));
            Assert.False(triggering.Shown || message.Shown);
        }
    }
}
