using System;
using System.Xml.Serialization;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{
    /// <summary>
    /// What is known of a profile's application besides the profile itself, stored in Metadata\Params\{guid}.xml.
    /// </summary>
    [Serializable]
    public sealed class ProfileMetadata
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlAttribute("ProfileGuid")]
        public Guid ProfileGuid { get; set; }
        [XmlAttribute("ProcessName")]
        public string ProcessName { get; set; }
        [XmlAttribute("ProcessPath")]
        public string ProcessPath { get; set; }
        [XmlAttribute("ScoreCalculated")]
        public bool ScoreCalculated { get; set; }
        [XmlElement("SimulatedData")]
        public ProfileSimulatedData SimulatedData { get; set; }
    }
}
