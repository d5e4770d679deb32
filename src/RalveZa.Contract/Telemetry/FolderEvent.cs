using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace RalveZa.Contract.Telemetry
{
    /// <summary>
    /// Indication of software action performed by the user, with a folder attachment
    /// </summary>
    [Serializable]
    [DataContract(Name = "FolderEvent")]
    [XmlRoot("FolderEvent")]
    public class FolderEvent : Event
    {
        #region Properties

        /// <summary>
        /// Folder path
        /// </summary>
        [DataMember(Name = "FolderPath")]
        [XmlElement("FolderPath")]
        public string FolderPath { get; set; }

        /// <summary>
        /// Meta data describes the attributes of the entity the event is pointing to,
        /// preferable is to keep the data anonymous or optional.
        /// </summary>
        [DataMember(Name = "Metadata")]
        [XmlElement("Metadata")]
        public List<SerializableKeyValuePair<string, string>> Metadata { get; set; }

        #endregion

        #region Ctor

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; FolderPath and Metadata stay
        /// null.
        /// </summary>
        public FolderEvent()
        {
        }

        /// <summary>
        /// Neither argument is checked, so a null path or null metadata is kept as given.
        /// </summary>
        public FolderEvent(string folderPath, List<SerializableKeyValuePair<string, string>> metadata)
        {
            this.FolderPath = folderPath;
            // The list is shared, not copied, so later changes by the caller appear in the event.
            this.Metadata = metadata;
        }

        #endregion
    }
}
