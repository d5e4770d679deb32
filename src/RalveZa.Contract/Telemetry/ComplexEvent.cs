/*
 * Telemetry event that carries a tag through SimpleEvent plus a list of string key/value pairs,
 * serializable through both data-contract and XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace RalveZa.Contract.Telemetry
{
    [Serializable]
    [DataContract(Name = "ComplexEvent")]
    [XmlRoot("ComplexEvent")]
    public class ComplexEvent: SimpleEvent
    {
        [DataMember(Name = "KeyValuePairs")]
        [XmlElement("KeyValuePairs")]
        public List<KeyValuePair<string, string>> KeyValuePairs { get; set; }

        public ComplexEvent()
        {
        }

        public ComplexEvent(EventTag tag, List<KeyValuePair<string, string>> keyValuePairs)
            :base(tag)
        {
            // Stored as passed, so a null list stays null.
            this.KeyValuePairs = keyValuePairs;
        }
    }
}
