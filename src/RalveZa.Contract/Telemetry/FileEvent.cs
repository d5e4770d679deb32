using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace RalveZa.Contract.Telemetry
{
    /// <summary>
    /// Indication of software action performed by the user with a file attachment
    /// </summary>
    [Serializable]
    [DataContract(Name = "FileEvent")]
    [XmlRoot("FileEvent")]
    public class FileEvent : Event
    {
        #region Properties

        /// <summary>
        /// File path attached
        /// </summary>
        [DataMember(Name = "FilePath")]
        [XmlElement("FilePath")]
        public string FilePath { get; set; }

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
        /// XmlSerializer needs a public parameterless constructor; FilePath and Metadata stay null.
        /// </summary>
        public FileEvent()
        {
        }

        /// <summary>
        /// Neither argument is checked, so a null path or null metadata is kept as given.
        /// </summary>
        public FileEvent(string filePath, List<SerializableKeyValuePair<string, string>> metadata)
        {
            this.FilePath = filePath;
            // The list is shared, not copied, so later changes by the caller appear in the event.
            this.Metadata = metadata;
        }

        #endregion
    }
}
