/*
 * Records one step of interview navigation: the question, loop context, direction, response id,
 * sequence number, timestamp, call-block state, and whether back-to may return to that step.
 */
using System;

namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class InterviewHistoryData
    {
        public string CallBlockState { get; set; }
        public CommonConstants.Direction Direction { get; set; }
        public string LoopContext { get; set; }
        public string QuestionId { get; set; }
        public int ResponseId { get; set; }
        public int SequenceNumber { get; set; }
        public DateTime Timestamp { get; set; }
        public bool ValidForBackTo { get; set; }
    }
}
