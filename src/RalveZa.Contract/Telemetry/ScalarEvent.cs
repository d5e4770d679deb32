using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace RalveZa.Contract.Telemetry
{
    /// <summary>
    /// Indication of software action performed by feature with a certain value.
    /// </summary>
    [Serializable]
    [DataContract(Name = "ScalarEvent")]
    [XmlRoot("ScalarEvent")]
    public class ScalarEvent : SimpleEvent
    {
        /// <summary>
        /// Event value.
        ///     Per event definitions value is auto transformed to a string, if value is a string,
        ///     please remember to pass an encoded string.
        /// </summary>
        [DataMember(Name = "Value")]
        [XmlElement("Value")]
        public EventValue Value { get; set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; Value stays null until set.
        /// </summary>
        public ScalarEvent()
        {
        }

        /// <summary>
        /// The tag goes to the base class first. The value is kept as given, null included.
        /// </summary>
        public ScalarEvent(EventTag tag, EventValue value)
            :base(tag)
        {
            this.Value = value;
        }
    }
}
