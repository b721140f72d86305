/*
 * Carries a batch of respondents together with a list of column definitions and a synchronization
 * time.
 */
using Lormenia.Capi.Mobile.Common.Model;
using System;
using System.Collections.Generic;

namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileRespondents
    {
        public IList<MobileRespondent> Respondents { get; set; }
        public List<string> ColumnDefinitions { get; set; }
        public DateTime SyncTime { get; set; }
    }
}
