using System.Collections.Generic;

namespace Lormenia.Capi.Mobile.Common.Model
{
    public class MobileEventLog
    {
        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// EventLogCategory
        /// </summary>
        public CommonConstants.EventLogCategory Category { get; set; }

        /// <summary>
        /// EventLogType: Error or Info
        /// </summary>
        public CommonConstants.EventLogType Type { get; set; }

        /// <summary>
        /// Exeption
        /// </summary>
        public string Exception { get; set; }

        /// <summary>
        /// Properties string dictinoary
        /// </summary>
        public Dictionary<string, string> Prperties { get; set; }

        /// <summary>
        /// Log item creation time
        /// </summary>
        public string Created { get; set; }
    }
}
