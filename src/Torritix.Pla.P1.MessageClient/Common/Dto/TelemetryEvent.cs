using System;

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
    }
}
