namespace RalveZa.Plugin.LorveVan.DisplayableElements
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    ///     Class is used to deserialized from xml file
    /// </summary>
    [System.Serializable]
    public class SuggestionGroup
    {
        #region Properties

        /// <summary>
        ///     A list of "Suggestion" header in each Group.
        /// </summary>
        [XmlElement("Suggestion")]
        public List<DisplayableElement> Suggestions { get; set; }

        #endregion Properties
    }
}
