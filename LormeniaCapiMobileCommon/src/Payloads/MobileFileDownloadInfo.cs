/*
 * Describes a file download: its GUID, file size, largest chunk size and download state. Each
 * constructor sets the state, and the parameterless one starts it at FileStateUnknown.
 */
using System;

namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileFileDownloadInfo
    {
        public MobileFileDownloadInfo()
        {
            FileDownloadState = CommonConstants.CapiFileDownloadState.FileStateUnknown;
        }

        public MobileFileDownloadInfo(
            CommonConstants.CapiFileDownloadState fileDownloadState)
        {
            FileDownloadState = fileDownloadState;
        }

        /// <summary>
        /// Only this constructor sets Guid; the others leave it at Guid.Empty, and both sizes stay
        /// zero until assigned.
        /// </summary>
        public MobileFileDownloadInfo(
            Guid guid,
            CommonConstants.CapiFileDownloadState fileDownloadState)
        {
            Guid = guid;
            FileDownloadState = fileDownloadState;
        }

        public Guid Guid { get; set; }
        public long FileSize { get; set; }
        public long MaxChunkSize { get; set; }
        public CommonConstants.CapiFileDownloadState FileDownloadState { get; set; }
    }
}
