using System.Collections.Generic;

namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// A counted event: a tag without a value.
    /// </summary>
    public class SoftwareEventCounter : TelemetryEvent
    {
        public string EventTag { get; set; }

        public SoftwareEventCounter(string eventTag) : base(EventTelementryType.SW)
        {
            EventTag = eventTag;
        }

        public string GetEventJson()
        {
            List<JsonFieldItem> fields = GetEventFields(EventTag);
            MessageTransformer.FieldsUpdate(fields, "isEvEmpty", bool.TrueString, false, true);

            return MessageTransformer.FieldsToMessage(fields);
        }
    }
}
