/*
 * Wraps a single event value as a string under the name Value; ScalarEvent holds one, and the
 * empty constructor leaves Value null for serializers to fill.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace RalveZa.Contract.Telemetry
{
    [Serializable]
    [DataContract(Name = "EventValue")]
    [XmlRoot("EventValue")]
    public class EventValue
    {
        [DataMember(Name = "Value")]
        [XmlElement("Value")]
        public string Value { get; set; }

        public EventValue()
        {
        }

        public EventValue(string value)
        {
            this.Value = value;
        }
    }
}
