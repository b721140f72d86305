/*
 * Carries an interview update for one respondent and response: three value maps, the navigation
 * history and the interviewer id. GenerateChecksum reduces the ids and the maps to a Base64 MD5
 * digest, and InterviewHistory and InterviewerId do not enter it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileUpdateInterviewData
    {
        public int RespondentId { get; set; }
        public int ResponseId { get; set; }
        public Dictionary<string, string> RespondentValues { get; set; }
        public Dictionary<string, string> ResponseValues { get; set; }
        public Dictionary<string, string> ResponseControlValues { get; set; }
        public List<InterviewHistoryData> InterviewHistory { get; set; }
        public int InterviewerId { get; set; }

        /// <summary>
        /// All three maps must be non-null or OrderBy throws; sorting by key with the invariant
        /// comparer gives equal contents the same digest whatever the dictionary's order.
        /// </summary>
        public string GenerateChecksum()
        {
            var sb = new StringBuilder();
            // The ids are joined with no separator, so RespondentId 12 and ResponseId 3 start the
            // string with "123".
            sb.Append(RespondentId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            sb.Append(ResponseId.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // Each KeyValuePair is appended through its ToString, as "[Q1, 2]" for key Q1 and
            // value 2.
            foreach (var respondentValue in RespondentValues.OrderBy(x => x.Key, StringComparer.InvariantCulture))
                sb.Append(respondentValue);

            foreach (var respondentValue in ResponseValues.OrderBy(x => x.Key, StringComparer.InvariantCulture))
                sb.Append(respondentValue);

            foreach (var respondentValue in ResponseControlValues.OrderBy(x => x.Key, StringComparer.InvariantCulture))
                sb.Append(respondentValue);

            return Lormenia.Capi.Mobile.Common.Utils.SecurityUtil.CreateMd5Hash(sb.ToString());
        }
    }
}
