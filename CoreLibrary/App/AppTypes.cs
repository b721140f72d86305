/*
 * Declares the shared enums for location triggers, connection kinds, scheduled jobs, survey
 * launches and sync tasks, plus fixed demo site defaults.
 */
using System;

namespace CoreLibrary.App
{
    /// <summary>
    /// Numbering starts at 1, so default(LocationTriggerType) is 0 and matches no named member.
    /// </summary>
    public enum LocationTriggerType
    {
        Enter = 1,
        Exit = 2
    }

    public enum ConnectionType
    {
        Unknown,
        Wifi,
        GPRS
    }

    /// <summary>
    /// Values are explicit and have a gap at 3, so any integer stored or compared for a job type
    /// maps by these exact numbers.
    /// </summary>
    public enum ScheduledJobType
    {
        Unknown = 0,
        DownloadLocations = 1,
        ScriptFunctionStartSurvey = 2,
        CleanUpLocationScriptHistory = 4,
        UploadEventLogs = 5
    }

    public enum SurveyLaunchType
    {
        Open,
        Panel,
        Push
    }

    public enum SyncConnectionFilter
    {
        None,
        GprsOnly,
        WifiOnly
    }

    public enum SyncDirection
    {
        Sending,
        Receiving
    }

    public enum SyncSkipReason
    {
        NoConnection
    }

    /// <summary>
    /// Ready is 1, so an uninitialised SyncTaskStatus field is 0 and matches no named status.
    /// </summary>
    public enum SyncTaskStatus
    {
        Ready = 1,
        InQueue = 2,
        Progress = 3,
        Finished = 4,
        Errored = 5
    }

    /// <summary>
    /// Explicit values skip 9; new members need unused numbers, since an integer maps to a member
    /// by value alone.
    /// </summary>
    public enum SyncTaskType
    {
        Unknown = 0,
        RegisterDevice = 1,
        Activation = 2,
        GetLocations = 3,
        GetLocationAction = 4,
        GetLocationsAndActions = 5,
        Login = 6,
        CheckLocationsUpdateStatus = 7,
        CheckLocationActionsUpdateStatus = 8,
        PanelistInfo = 10,
        UploadEventLogs = 11
    }

    /// <summary>
    /// The demo Site equals ServerUrls.US, not ServerUrls.Demo.
    /// </summary>
    public static class DemoInfos
    {
        public const string Site = "https://us.panelserver.example";
        public const string PanelId = "p3069774198";
    }
}
