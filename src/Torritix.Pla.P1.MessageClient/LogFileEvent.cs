using System;
using System.Collections.Generic;
using System.Globalization;
using Torritix.Pla.P1.Common;
using Torritix.Pla.P1.Common.Dto;

namespace Torritix.Pla.P1.MessageClient
{
    /// <summary>
    /// Contains a definition of a telemetry event of type File
    /// </summary>
    internal class LogFileEvent : TelemetryEvent
    {
        /// <summary>
        /// File Event Name
        /// </summary>
        internal string EventTag { get; set; }

        /// <summary>
        /// File Content represented in bytes
        /// </summary>
        internal byte[] EventValue { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        private LogFileEvent()
        {

        }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        /// <param name="eventType">File event type</param>
        /// <param name="eventTag">File event name</param>
        /// <param name="eventValue">File content in bytes</param>
        internal LogFileEvent(EventTelementryType eventType, string eventTag, byte[] eventValue)
        {
            EventUniqueId = Guid.NewGuid();
            EventCreatedUtc = DateTime.UtcNow;
            EventTag = eventTag;
            EventTelementryType = eventType;
            EventSentUtc = DateTime.UtcNow;
            EventValue = eventValue;
        }

        /// <summary>
        /// Gets the String representation of a json
        /// </summary>
        /// <returns></returns>
        internal string GetEventJson()
        {
            List<JsonFieldItem> fields = new List<JsonFieldItem>();
            MessageTransformer.FieldsUpdate(fields, "EUID", EventUniqueId.ToString(), false, true);
            MessageTransformer.FieldsUpdate(fields, "TS", EventCreatedUtc.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), false, true);
            MessageTransformer.FieldsUpdate(fields, "ESTS", EventSentUtc.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), false, true);
            MessageTransformer.FieldsUpdate(fields, "ET", EventTag, false, true);
            MessageTransformer.FieldsUpdate(fields, "ETT", EventTelementryType.ToString(), false, true);
            MessageTransformer.FieldsUpdate(fields, "EV", Convert.ToBase64String(EventValue), false, true);
            return MessageTransformer.FieldsToMessage(fields);
        }
    }
}
