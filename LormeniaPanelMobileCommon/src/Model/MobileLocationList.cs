/*
 * Plain data record for a location list: numeric list and company ids, a text label and a
 * modification timestamp.
 */
using System;

namespace Lormenia.Panel.Mobile.Common.Model
{
    public class MobileLocationList
    {
        public int ListId { get; set; }
        public int CompanyId { get; set; }
        public string Label { get; set; }
        public DateTime Modified { get; set; }
    }
}
