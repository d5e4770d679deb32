/*
 * Message-specific rule that extends the category rule with the friendly name it matches and an
 * optional text that replaces the generated message.
 */
using System;
using System.Xml.Serialization;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert
{
    /// <summary>
    /// Wmi bios event message
    /// </summary>
    [Serializable]
    public class AlertMessage : AlertCategory
    {
        [XmlElement("FriendlyName")]
        public string FriendlyName { get; set; }

        [XmlElement("OverrideTitle")]
        public string OverrideTitle { get; set; }
    }
}
