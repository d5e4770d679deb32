using System;
using System.Collections.Generic;

namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// A tag with one value.
    /// </summary>
    public class SoftwareMetricEvent : TelemetryEvent
    {
        public string EventTag { get; set; }

        public string EventValue { get; set; }

        public bool IsEncryptionSupported { get; set; }

        public SoftwareMetricEvent(string eventTag, string eventValue, bool isEncryptionSupported)
        {
            EventUniqueId = Guid.NewGuid();
            EventCreatedUtc = DateTime.UtcNow;
            EventSentUtc = DateTime.UtcNow;
            EventTelementryType = EventTelementryType.SW;
            EventTag = eventTag;
            EventValue = eventValue;
            IsEncryptionSupported = isEncryptionSupported;
        }

        public string GetEventJson()
        {
            List<JsonFieldItem> fields = new List<JsonFieldItem>();
            MessageTransformer.FieldsUpdate(fields, "EUID", EventUniqueId.ToString(), false, true);
            MessageTransformer.FieldsUpdate(fields, "TS", EventCreatedUtc.ToString("yyyy-MM-dd HH:mm:ss.fff"), false, true);
            MessageTransformer.FieldsUpdate(fields, "ESTS", EventSentUtc.ToString("yyyy-MM-dd HH:mm:ss.fff"), false, true);
            MessageTransformer.FieldsUpdate(fields, "ET", EventTag, false, true);
            MessageTransformer.FieldsUpdate(fields, "EV", EventValue, false, true);
            MessageTransformer.FieldsUpdate(fields, "IsEncryptionSupported", IsEncryptionSupported.ToString(), false, true);
            MessageTransformer.FieldsUpdate(fields, "ETT", EventTelementryType.ToString(), false, true);
            return MessageTransformer.FieldsToMessage(fields);
        }
    }
}
