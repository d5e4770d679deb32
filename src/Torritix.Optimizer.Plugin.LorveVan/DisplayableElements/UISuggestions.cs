namespace RalveZa.Plugin.LorveVan.DisplayableElements
{
    using System.Xml.Serialization;

    /// <summary>
    ///     Class is used to deserialized from xml file
    /// </summary>
    [XmlRoot("Configuration")]
    [System.Serializable]
    public class UISuggestions
    {
        #region Properties

        /// <summary>
        ///     The <c>Group</c> of "Suggestion" header.
        /// </summary>
        [XmlElement("Group")]
        public SuggestionGroup Group { get; set; }

        #endregion Properties
    }
}
