namespace RalveZa.Plugin.LorveVan.DisplayableElements
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    ///     Class is used to deserialized from xml file
    /// </summary>
    [System.Serializable]
    public class StickyGroup
    {
        #region Properties

        /// <summary>
        ///     A list of "Sticky"s header in each Group.
        /// </summary>
        [XmlElement("Sticky")]
        public List<DisplayableElement> Stickies { get; set; }

        #endregion Properties
    }
}
