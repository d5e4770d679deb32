namespace RalveZa.Plugin.LorveVan.DisplayableElements
{
    using System.Xml.Serialization;

    /// <summary>
    ///     Class is used to deserialized from xml file
    /// </summary>
    [XmlRoot("Configuration")]
    [System.Serializable]
    public class UIStickies
    {
        #region Properties

        /// <summary>
        ///     The <c>Group</c> of "Sticky" header.
        /// </summary>
        [XmlElement("Group")]
        public StickyGroup Group { get; set; }

        #endregion Properties
    }
}
