using System;
using System.Collections.Generic;

namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// A tag with named values, sent as a JSON object.
    /// </summary>
    public class SoftwareComplexEvent : TelemetryEvent
    {
        public string EventTag { get; set; }

        public IList<KeyValuePair<string, string>> EventValue { get; set; }

        public bool IsEncryptionSupported { get; set; }

        public SoftwareComplexEvent(string eventTag, IList<KeyValuePair<string, string>> eventValue, bool isEncryptionSupported)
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
            List<JsonFieldItem> values = new List<JsonFieldItem>();
            foreach (KeyValuePair<string, string> value in EventValue)
            {
                MessageTransformer.FieldsUpdate(values, value.Key, value.Value, false, true);
            }

            MessageTransformer.FieldsUpdate(fields, "ET", EventTag, false, true);
            MessageTransformer.FieldsUpdate(fields, "EV", MessageTransformer.FieldsToMessage(values), true, true);
            MessageTransformer.FieldsUpdate(fields, "IsEncryptionSupported", IsEncryptionSupported.ToString(), false, true);
            MessageTransformer.FieldsUpdate(fields, "IsComplexEvent", bool.TrueString, false, true);
            MessageTransformer.FieldsUpdate(fields, "ETT", EventTelementryType.ToString(), false, true);
            return MessageTransformer.FieldsToMessage(fields);
        }
    }
}
