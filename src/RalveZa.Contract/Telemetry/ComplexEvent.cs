/*
 * Telemetry event that adds a list of string key/value pairs to its base tag; data-contract
 * serialization uses the list directly, while XML serialization goes through an array property
 * converting to and from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
        [XmlIgnore]
        public List<KeyValuePair<string, string>> KeyValuePairs { get; set; }

        // The XML serializer writes no read-only member, so it takes the pairs as pairs it can set
        [XmlElement("KeyValuePairs")]
        public SerializableKeyValuePair<string, string>[] SerializableKeyValuePairs
        {
            // A null list reads as null, and each read builds a new array, so editing its elements
            // leaves KeyValuePairs unchanged.
            get => KeyValuePairs?.Select(pair => new SerializableKeyValuePair<string, string>(pair.Key, pair.Value)).ToArray();
            // Replaces the whole list; null clears it.
            set => KeyValuePairs = value?.Select(pair => new KeyValuePair<string, string>(pair.Key, pair.Value)).ToList();
        }

        public ComplexEvent()
        {
        }

        public ComplexEvent(EventTag tag, List<KeyValuePair<string, string>> keyValuePairs)
            :base(tag)
        {
            // Stores the caller's list reference, so later changes to it show here.
            this.KeyValuePairs = keyValuePairs;
        }
    }
}
