/*
 * Describes a survey package download: its GUID, version, file size, largest chunk size and
 * download state. Each constructor sets the state, and the parameterless one starts it at
 * PackageStateUnknown.
 */
using System;

namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileSurveyPackageInfo
    {
        public MobileSurveyPackageInfo()
        {
            PackageDownloadState = CommonConstants.CapiPackageDownloadState.PackageStateUnknown;
        }

        public MobileSurveyPackageInfo(
            CommonConstants.CapiPackageDownloadState packageDownloadState)
        {
            PackageDownloadState = packageDownloadState;
        }

        /// <summary>
        /// Only this constructor sets Guid; the others leave it at Guid.Empty, and Version and both
        /// sizes stay zero until assigned.
        /// </summary>
        public MobileSurveyPackageInfo(
            Guid guid,
            CommonConstants.CapiPackageDownloadState packageDownloadState)
        {
            Guid = guid;
            PackageDownloadState = packageDownloadState;
        }
        public Guid Guid { get; set; }
        public int Version { get; set; }
        public long FileSize { get; set; }
        public long MaxChunkSize { get; set; }
        public CommonConstants.CapiPackageDownloadState PackageDownloadState { get; set; }
    }
}
