/*
 * Names a folder and lists stamps for its files.
 */
using System.Collections.Generic;

namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileFileSyncPayload
    {
        /// <summary>
        /// Sets only the folder, so SynchronizationFileStamps stays null until assigned.
        /// </summary>
        public MobileFileSyncPayload(string folderName)
        {
            FolderName = folderName;
        }

        public string FolderName { get; set; }
        public List<MobileFileStamp> SynchronizationFileStamps { get; set; }
    }
}
