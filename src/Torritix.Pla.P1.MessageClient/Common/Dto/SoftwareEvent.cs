namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// A predefined software event (heartbeat, one-time ping).
    /// </summary>
    public class SoftwareEvent : TelemetryEvent
    {
        public SoftwareEventType EventType { get; set; }

        public SoftwareEvent(SoftwareEventType eventType) : base(EventTelementryType.SW)
        {
            EventType = eventType;
        }

        public string GetEventJson()
        {
            return MessageTransformer.FieldsToMessage(GetEventFields(EventType.ToString()));
        }
    }
}
