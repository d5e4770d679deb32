/*
 * Telemetry event types serializable both as XML and as data contracts: the XmlInclude list on
 * Event lets XmlSerializer handle those subclasses through an Event-typed reference, SimpleEvent
 * carries a single tag, and two fixed GUIDs are exposed.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Serialization;

namespace RalveZa.Contract.Telemetry
{
    /// <summary>
    /// Unlike KeyValuePair, both properties have public setters, which XmlSerializer needs in order
    /// to round-trip the pair.
    /// </summary>
    [SerializableAttribute]
    [XmlType(TypeName = "KeyValuePair")]
    public struct SerializableKeyValuePair<K, V>
    {
        /// <summary>
        /// Initializes a new instance of the struct
        /// </summary>
        public SerializableKeyValuePair(K Key, V Value)
        {
            this.Key = Key;
            this.Value = Value;
        }

        public K Key { get; set; }
        public V Value { get; set; }
    }

    [SerializableAttribute]
    [DataContractAttribute(Name = "SimpleEvent")]
    [XmlRoot("SimpleEvent")]
    public class SimpleEvent : Event
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create the object before it sets
        /// Tag.
        /// </summary>
        public SimpleEvent()
        {
        }

        public SimpleEvent(EventTag tag)
        {
            Tag = tag;
        }

        /// <summary>
        /// Written as element EventTag in XML but as member Value in data contracts, so the two
        /// formats name the same tag differently.
        /// </summary>
        [XmlElement("EventTag")]
        [DataMemberAttribute(Name = "Value")]
        public EventTag Tag { get; set; }
    }

    [SerializableAttribute]
    [DataContractAttribute(Name = "Event")]
    [XmlRoot("Event")]
    [XmlInclude(typeof(SimpleEvent))]
    [XmlInclude(typeof(ComplexEvent))]
    [XmlInclude(typeof(ScalarEvent))]
    [XmlInclude(typeof(FileEvent))]
    [XmlInclude(typeof(FolderEvent))]
    public class Event
    {
        protected Event()
        {
        }
    }

    public static class TelemetryEvent
    {
        public static readonly System.Guid OnEnable = new System.Guid("DFCDC1DB-EF82-4139-8232-68ACB512C149");

        public static readonly System.Guid OnDisable = new System.Guid("98E7D3BF-E324-49A5-8945-3BBB7DF477DB");
    }
}
