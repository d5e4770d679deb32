using System;
using System.Collections.Generic;

namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// A counted event: a tag without a value.
    /// </summary>
    public class SoftwareEventCounter : TelemetryEvent
    {
        public string EventTag { get; set; }

        public SoftwareEventCounter(string eventTag)
        {
            EventUniqueId = Guid.NewGuid();
            EventCreatedUtc = DateTime.UtcNow;
            EventSentUtc = DateTime.UtcNow;
            EventTelementryType = EventTelementryType.SW;
            EventTag = eventTag;
        }

        public string GetEventJson()
        {
            List<JsonFieldItem> fields = new List<JsonFieldItem>();
            MessageTransformer.FieldsUpdate(fields, "EUID", EventUniqueId.ToString(), false, true);
            MessageTransformer.FieldsUpdate(fields, "TS", EventCreatedUtc.ToString("yyyy-MM-dd HH:mm:ss.fff"), false, true);
            MessageTransformer.FieldsUpdate(fields, "ESTS", EventSentUtc.ToString("yyyy-MM-dd HH:mm:ss.fff"), false, true);
            MessageTransformer.FieldsUpdate(fields, "ET", EventTag, false, true);
            MessageTransformer.FieldsUpdate(fields, "isEvEmpty", bool.TrueString, false, true);
            MessageTransformer.FieldsUpdate(fields, "ETT", EventTelementryType.ToString(), false, true);
            return MessageTransformer.FieldsToMessage(fields);
        }
    }
}
