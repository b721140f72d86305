/*
 * Shared constants: API version strings, HTTP header names, and enums for assignment, download,
 * sync, navigation and logging state.
 */
namespace Lormenia.Capi.Mobile.Common
{
    public class CommonConstants
    {
        /// <summary>
        /// The latest version and the list of supported versions are both "v1".
        /// </summary>
        public const string LormeniaCapiMobileRestServicesLatestApiVersion = "v1";
        public const string LormeniaCapiMobileRestServicesApiVersions = "v1";
        /// <summary>
        /// The constant names do not always match the header text; XCapiAuthentication, for
        /// example, is "X-Lormenia-Authentication".
        /// </summary>
        public const string XCapiAuthentication = "X-Lormenia-Authentication";
        public const string XCapiAuthorization = "X-Lormenia-CapiAuthorization";
        public const string XLormeniaCapiMobile = "X-Lormenia-Capi-Mobile";
        public const string XCapiConsoleId = "X-Lormenia-CapiConsoleId";
        public const string XCapiLogUpdate = "X-Lormenia-CapiLogUpdate";
        public const string XLormeniaSelfCompletionToken = "X-Lormenia-SelfCompletionToken";

        internal static readonly string SharedEncryptionKey = "SHARED_ENCRYPTION_KEY_PLACEHOLDER";

        #region Enums

        public enum CapiAssignmentStatus
        {
            Unassigned,
            Assigned
        }

        /// <summary>
        /// Members take int values from 0 in declaration order, so FileUpdated is 3; inserting a
        /// member shifts every later value.
        /// </summary>
        public enum CapiFileDownloadState
        {
            FileStateUnknown,
            FileNotFound,
            FileSame,
            FileUpdated
        }

        public enum CapiPackageDownloadState
        {
            PackageStateUnknown,
            PackageSynDisabled,
            PackageDeleted,
            PackageSame,
            PackageNewer
        }

        public enum CapiRespondentSource
        {
            Console,
            Server
        }

        public enum CapiUpdateInterviewDataResult
        {
            Success,
            ProjectDoesNotExist
        }

        public enum Direction
        {
            Initial,
            Forward,
            FastForward,
            Back,
            Goto
        };

        /// <summary>
        /// target platform type enum
        /// </summary>
        public enum PlatformType
        {
            /// <summary>
            /// Windows is 0 here, while Lormenia.Panel.Mobile.Common.CommonConstants.PlatformType
            /// gives Windows 3 and Unknown 0, so the two cannot be converted by int value.
            /// </summary>
            Windows,
            Android,
            iOS,
            Unknown
        }

        /// <summary>
        /// EventLog severity type enum
        /// </summary>
        public enum EventLogType
        {
            Info,
            Error
        }

        /// <summary>
        /// EventLog Category enum
        /// </summary>
        public enum EventLogCategory
        {
            /// <summary>
            /// Matches the Panel EventLogCategory in order up to GeoLocation (6), except that
            /// member 5 is DeviceControl here and DeviceManager there; Unknown (7) exists only
            /// here.
            /// </summary>
            Sync,
            Application,
            SurveyEngine,
            SurveyEngineUrlInterceptor,
            Connectivity,
            DeviceControl,
            GeoLocation,
            Unknown
        }

        /// <summary>
        /// SurveyPackage SyncState enum
        /// </summary>
        public enum SynchronizationStatus
        {
            Ready,
            InQueue,
            Updating,
            Updated,
            Failed
        }

        public enum SurveyScriptCodeType
        {
            JScriptDotNet,
            JavaScript
        }

        #endregion Enums
    }
}
