/*
 * Holds one application profile as read from and written to a Profile XML element. Members marked
 * XmlIgnore carry runtime state or values computed from other data. Name and Description pick a
 * localized entry from the serialized lists, and Metadata looks up the profile's metadata by Guid.
 * Version is serialized through the SchemaVersion string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework.Extension;
using RalveZa.Plugin.AppPerformance.PerformanceScore;
using RalveZa.Plugin.AppPerformance.Utility;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{
    [Serializable, XmlRoot("Profile")]
    public class Profile
    {
        /// <summary>
        /// By these bounds, 1 is the highest priority and 100 the lowest.
        /// </summary>
        [XmlIgnore]
        public const int HIGHEST_PROFILE_PRIORITY = 1;
        [XmlIgnore]
        public const int LOWEST_PROFILE_PRIORITY = 100;

        [XmlIgnore]
        public ProfileExecutionState ExecutionState { get; set; }

        [XmlIgnore]
        public bool NeedsReboot { get; set; } = false;

        [XmlIgnore]
        public string Name
        {
            get
            {
                return Localization.GetLocalWord(Names);
            }
        }

        [XmlIgnore]
        public string Description
        {
            get
            {
                return Localization.GetLocalWord(Descriptions);
            }
        }

        [XmlIgnore]
        public bool? IsEnabled { get; set; }

        [XmlIgnore]
        public int Retried { get; set; } = 0;

        [XmlIgnore]
        public ProfileMetadata Metadata
        {
            get
            {
                // Nothing is cached: each read queries the metadata store singleton with the
                // current Guid.
                return ProfileMetadataStore.Instance.GetMetadataByGuid(Guid);
            }
        }

        [XmlIgnore]
        public List<Policy> Policies { get; set; } = new List<Policy>();

        [XmlIgnore]
        public Version Version { get; set; } = ConstVariables.PROFILE_SCHEMA_VERSION;

        /// <summary>
        /// The parameterless constructor, which XmlSerializer uses, leaves Dynamic, while the Guid
        /// constructor defaults to Static.
        /// </summary>
        [XmlAttribute("ProfileType")]
        public ProfileType Type { get; set; } = ProfileType.Dynamic;

        public Profile() { }

        public Profile(Guid guid, ProfileType type = ProfileType.Static)
        {
            Guid = guid;
            Type = type;
        }

        [XmlAttribute("Imported")]
        public bool Imported { get; set; } = false;

        [XmlAttribute("IsGeneric")]
        public bool IsGeneric { get; set; }

        /// <summary>
        /// A missing or empty element keeps the default schema version. A malformed string throws
        /// in the Version constructor during deserialization. A null Version is written as an empty
        /// string.
        /// </summary>
        [XmlElement("SchemaVersion")]
        public string SchemaVersion
        {
            get => Version?.ToString() ?? "";
            set { if (!string.IsNullOrEmpty(value)) { Version = new Version(value); } }
        }


        [XmlElement("UtcCreatedDate")]
        public DateTime? UtcCreatedDate { get; set; }

        [XmlElement("Priority")]
        public int Priority { get; set; } = 0;

        [XmlElement("Name")]
        public List<LocalizationItem> Names { get; set; } = null;

        [XmlElement("ProfileGuid")]
        public Guid Guid { get; set; } = Guid.Empty;

        [XmlElement("Description")]
        public List<LocalizationItem> Descriptions { get; set; } = null;

        [XmlElement("PolicyGuid")]
        public List<Guid> PolicyGuids { get; set; } = null;

        [XmlElement("Process")]
        public string Process { get; set; } = null;
    }
}
