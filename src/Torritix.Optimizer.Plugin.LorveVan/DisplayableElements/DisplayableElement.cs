namespace RalveZa.Plugin.LorveVan.DisplayableElements
{
    using System.Xml.Serialization;

    /// <summary>
    ///     Class is used to deserialized from xml file: one "Suggestion" or "Sticky" of a Group.
    /// </summary>
    [System.Serializable]
    public class DisplayableElement
    {
        #region Properties

        /// <summary>
        ///     The unique ID of the element, also the name of its status settings file.
        /// </summary>
        [XmlAttribute("ID")]
        public string ID { get; set; }

        /// <summary>
        ///     The plugin the element belongs to.
        /// </summary>
        [XmlAttribute("Category")]
        public string Category { get; set; }

        /// <summary>
        ///     The link the GUI opens from the element.
        /// </summary>
        [XmlAttribute("URL")]
        public string URL { get; set; }

        /// <summary>
        ///     How long the element stays hidden once dismissed.
        /// </summary>
        [XmlAttribute("Duration")]
        public string Duration { get; set; }

        /// <summary>
        ///     The unit of <see cref="Duration" />.
        /// </summary>
        [XmlAttribute("Unit")]
        public string Unit { get; set; }

        #endregion Properties
    }
}
