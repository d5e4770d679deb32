/*
 * Wraps a single string as an event tag, written under the name Value; the parameterless
 * constructor lets serializers build it and leaves Value null.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace RalveZa.Contract.Telemetry
{
    [Serializable]
    [DataContract(Name = "EventTag")]
    [XmlRoot("EventTag")]
    public class EventTag
    {
        [DataMember(Name = "Value")]
        [XmlElement("Value")]
        public string Value { get; set; }

        public EventTag()
        {
        }

        public EventTag(string tag)
        {
            this.Value = tag;
        }
    }
}
