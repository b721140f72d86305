/*
 * Pairs one respondent with a list of column definitions.
 */
using Lormenia.Capi.Mobile.Common.Model;
using System.Collections.Generic;

namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class SelfCompletionRespondent
    {
        public MobileRespondent Respondent { get; set; }
        public List<string> ColumnDefinitions { get; set; }
    }
}
