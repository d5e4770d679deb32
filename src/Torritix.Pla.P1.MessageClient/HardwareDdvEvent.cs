using System;
using System.Collections.Generic;
using System.Globalization;
using Torritix.Pla.P1.Common;
using Torritix.Pla.P1.Common.Dto;

namespace Torritix.Pla.P1.MessageClient
{
    /// <summary>
    /// Contains definition of a telemetry event related to Hardware type
    /// </summary>
    internal class HardwareDdvEvent : TelemetryEvent
    {
        /// <summary>
        /// Hardware event type
        /// </summary>
        internal HardwareEventType EventType { get; set; }
        /// <summary>
        /// DDV Objects represented in bytes
        /// </summary>
        internal byte[] EventValue { get; set; }

        /// <summary>
        /// Default Constructor
        /// </summary>
        private HardwareDdvEvent()
        {

        }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        /// <param name="eventType">Event Type</param>
        /// <param name="eventValue">Event Value</param>
        internal HardwareDdvEvent(HardwareEventType eventType, byte[] eventValue)
        {
            EventUniqueId = Guid.NewGuid();
            EventCreatedUtc = DateTime.UtcNow;
            EventType = eventType;
            EventTelementryType = EventTelementryType.HW;
            EventSentUtc = DateTime.UtcNow;
            EventValue = eventValue;
        }

        /// <summary>
        /// Gets the String value of the Json representation
        /// </summary>
        /// <returns></returns>
        internal string GetEventJson()
        {
            List<JsonFieldItem> fields = new List<JsonFieldItem>();
            MessageTransformer.FieldsUpdate(fields, "EUID", EventUniqueId.ToString(), false, true);
            MessageTransformer.FieldsUpdate(fields, "TS", EventCreatedUtc.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), false, true);
            MessageTransformer.FieldsUpdate(fields, "ESTS", EventSentUtc.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), false, true);
            MessageTransformer.FieldsUpdate(fields, "ET", EventType.ToString(), false, true);
            MessageTransformer.FieldsUpdate(fields, "ETT", EventTelementryType.ToString(), false, true);
            MessageTransformer.FieldsUpdate(fields, "EV", Convert.ToBase64String(EventValue), false, true);
            MessageTransformer.FieldsUpdate(fields, "SRC", SRC, false, true);
            return MessageTransformer.FieldsToMessage(fields);
        }

    }
}
