using System;
using System.Collections.Generic;
using System.Globalization;

namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// What every Platinum event carries: its id, creation and send times, telemetry type and source.
    /// </summary>
    public abstract class TelemetryEvent
    {
        public Guid EventUniqueId { get; set; }

        public DateTime EventCreatedUtc { get; set; }

        public DateTime EventSentUtc { get; set; }

        public EventTelementryType EventTelementryType { get; set; }

        public string SRC { get; set; }

        protected TelemetryEvent()
        {
        }

        protected TelemetryEvent(EventTelementryType eventTelementryType)
        {
            EventUniqueId = Guid.NewGuid();
            EventCreatedUtc = DateTime.UtcNow;
            EventSentUtc = EventCreatedUtc;
            EventTelementryType = eventTelementryType;
        }

        /// <summary>
        /// The fields every event message starts with, <paramref name="eventType"/> as "ET".
        /// </summary>
        protected List<JsonFieldItem> GetEventFields(string eventType)
        {
            List<JsonFieldItem> fields = new List<JsonFieldItem>();
            MessageTransformer.FieldsUpdate(fields, "EUID", EventUniqueId.ToString(), false, true);
            MessageTransformer.FieldsUpdate(fields, "TS", EventCreatedUtc.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), false, true);
            MessageTransformer.FieldsUpdate(fields, "ESTS", EventSentUtc.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), false, true);
            MessageTransformer.FieldsUpdate(fields, "ET", eventType, false, true);
            MessageTransformer.FieldsUpdate(fields, "ETT", EventTelementryType.ToString(), false, true);

            return fields;
        }
    }
}
