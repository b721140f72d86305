/*
 * Payload that carries only a single server-side DateTime value.
 */
using System;

namespace Lormenia.Panel.Mobile.Common.Payload
{
    public class StatusPayload
    {
        public DateTime LastUpdateDateTimeOnServer { get; set; }
    }
}
