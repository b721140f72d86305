/*
 * Lists the GUIDs of deleted respondents, set by its only constructor, which takes no default.
 */
using System;

namespace Lormenia.Capi.Mobile.Common.Payloads
{
    public class MobileDeletedRespondents
    {
        public MobileDeletedRespondents(Guid[] deletedRespondents)
        {
            DeletedRespondents = deletedRespondents;
        }

        public Guid[] DeletedRespondents { get; set; }
    }
}
