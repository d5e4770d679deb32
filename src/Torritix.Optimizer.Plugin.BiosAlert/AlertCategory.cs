/*
 * Holds one category rule read from the XML configuration: whether alerts in that category are
 * shown and whether they are broadcast.
 */
using System;
using System.Xml.Serialization;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert
{
    /// <summary>
    /// Wmi bios event message category
    /// </summary>
    [Serializable]
    public class AlertCategory
    {
        [XmlElement]
        public string Category { get; set; }

        [XmlElement("Enable")]
        public bool Enable { get; set; }

        [XmlElement("Broadcast")]
        public bool Broadcast { get; set; }
    }
}
