using System;
using System.Collections.Generic;

namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// A predefined software event (heartbeat, one-time ping).
    /// </summary>
    public class SoftwareEvent : TelemetryEvent
    {
        public SoftwareEventType EventType { get; set; }

        public SoftwareEvent(SoftwareEventType eventType)
        {
            EventUniqueId = Guid.NewGuid();
            EventCreatedUtc = DateTime.UtcNow;
            EventSentUtc = DateTime.UtcNow;
            EventTelementryType = EventTelementryType.SW;
            EventType = eventType;
        }

        public string GetEventJson()
        {
            List<JsonFieldItem> fields = new List<JsonFieldItem>();
            MessageTransformer.FieldsUpdate(fields, "EUID", EventUniqueId.ToString(), false, true);
            MessageTransformer.FieldsUpdate(fields, "TS", EventCreatedUtc.ToString("yyyy-MM-dd HH:mm:ss.fff"), false, true);
            MessageTransformer.FieldsUpdate(fields, "ESTS", EventSentUtc.ToString("yyyy-MM-dd HH:mm:ss.fff"), false, true);
            MessageTransformer.FieldsUpdate(fields, "ET", EventType.ToString(), false, true);
            MessageTransformer.FieldsUpdate(fields, "ETT", EventTelementryType.ToString(), false, true);
            return MessageTransformer.FieldsToMessage(fields);
        }
    }
}
