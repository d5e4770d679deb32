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

        public SoftwareComplexEvent(string eventTag, IList<KeyValuePair<string, string>> eventValue, bool isEncryptionSupported) : base(EventTelementryType.SW)
        {
            EventTag = eventTag;
            EventValue = eventValue;
            IsEncryptionSupported = isEncryptionSupported;
        }

        public string GetEventJson()
        {
            List<JsonFieldItem> values = new List<JsonFieldItem>();
            foreach (KeyValuePair<string, string> value in EventValue)
            {
                MessageTransformer.FieldsUpdate(values, value.Key, value.Value, false, true);
            }

            List<JsonFieldItem> fields = GetEventFields(EventTag);
            MessageTransformer.FieldsUpdate(fields, "EV", MessageTransformer.FieldsToMessage(values), true, true);
            MessageTransformer.FieldsUpdate(fields, "IsEncryptionSupported", IsEncryptionSupported.ToString(), false, true);
            MessageTransformer.FieldsUpdate(fields, "IsComplexEvent", bool.TrueString, false, true);

            return MessageTransformer.FieldsToMessage(fields);
        }
    }
}
