using System.Collections.Generic;

namespace Lormenia.Capi.Mobile.Common.Model
{
    public class MobileRespondent
    {
        public string Rowguid { get; set; }

        public int RespondentId { get; set; }

        public string Sid { get; set; }

        public int InterviewerId { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Respondent Source (Sid/Description etc)
        /// </summary>
        public CommonConstants.CapiRespondentSource RespondentSource { get; set; }

        public Dictionary<string, string> ResponseData { get; set; }

        public Dictionary<string, string> ResponseControlData { get; set; }

        // this is only used to transfer a dict as string
        public List<string> ColumnValues { get; set; }
    }
}
