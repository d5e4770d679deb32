/*
 * XML-serializable knob action: any number of Set entries, each holding a Name and a Value as
 * strings.
 */
namespace RalveZa.Plugin.AppPerformance.KnobSettings
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [Serializable]
    public class KnobAction
    {
        /// <summary>
        /// Repeated Set elements sit directly under the action element, with no wrapping list
        /// element.
        /// </summary>
        [XmlElement("Set")]
        public List<KnobActionSet> Set { get; set; }
    }

    [Serializable]
    public class KnobActionSet
    {
        [XmlElement("Name")]
        public string Name { get; set; }
        [XmlElement("Value")]
        public string Value { get; set; }
    }
}
