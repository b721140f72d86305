/*
 * Pairs a file name with its modification time and an existence flag.
 */
using System;

namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileFileStamp
    {
        /// <summary>
        /// Leaves Name null, ModificationTime at DateTime.MinValue and FileExists false.
        /// </summary>
        public MobileFileStamp()
        {
        }

        public MobileFileStamp(string name, DateTime modificationTime, bool fileExists)
        {
            Name = name;
            ModificationTime = modificationTime;
            FileExists = fileExists;
        }

        public bool FileExists { get; set; }
        public DateTime ModificationTime { get; set; }
        public string Name { get; set; }
    }
}
