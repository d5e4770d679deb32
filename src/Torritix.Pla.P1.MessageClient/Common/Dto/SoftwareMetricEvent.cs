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

        public SoftwareMetricEvent(string eventTag, string eventValue, bool isEncryptionSupported) : base(EventTelementryType.SW)
        {
            EventTag = eventTag;
            EventValue = eventValue;
            IsEncryptionSupported = isEncryptionSupported;
        }

        public string GetEventJson()
        {
            List<JsonFieldItem> fields = GetEventFields(EventTag);
            MessageTransformer.FieldsUpdate(fields, "EV", EventValue, false, true);
            MessageTransformer.FieldsUpdate(fields, "IsEncryptionSupported", IsEncryptionSupported.ToString(), false, true);

            return MessageTransformer.FieldsToMessage(fields);
        }
    }
}
