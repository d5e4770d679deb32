using RalveZa.Plugin.AppPerformance.Utility;
using System;
using System.Xml.Serialization;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{
    /// <summary>
    /// Policy for each profile
    /// </summary>
    [Serializable]
    [XmlRoot("Policy")]
    public class Policy
    {
        /// <summary>
        /// Parent profile
        /// </summary>
        [XmlIgnore]
        public Profile OwningProfile
        {
            // Not serialized, so this stays null after deserialization until set.
            get;
            set;
        }

        /// <summary>
        /// Policy version
        /// </summary>
        [XmlIgnore]
        public Version Version { get; set; } = ConstVariables.PROFILE_SCHEMA_VERSION;

        /// <summary>
        /// The profile type that the Policy can be belonged. It is used to effectively load profile/policy.
        /// If pushing from CE then assume dynamic profiles.
        /// This value will not be marshalled to CE.
        /// </summary>
        [XmlAttribute("ProfileType")]
        public ProfileType OwningProfileType { get; set; } = ProfileType.Dynamic;

        /// <summary>
        /// Gets or sets the policy type
        /// </summary>
        [XmlAttribute("PolicyType")]
        public PolicyType Type { get; set; }

        /// <summary>
        /// Imported profile
        /// </summary>
        [XmlAttribute("Imported")]
        public bool Imported { get; set; }

        /// <summary>
        /// Policy schema version
        /// </summary>
        [XmlElement("SchemaVersion")]
        public string SchemaVersion
        {
            get
            {
                // Version is not serialized; this string is its only XML form, and a null Version
                // is written as empty.
                return Version?.ToString() ?? "";
            }

            set
            {
                // An empty or missing element leaves Version unchanged, so a policy read without a
                // schema version keeps the default schema version instead of null.
                if (!string.IsNullOrEmpty(value))
                {
                    // A string that is not a dotted version, such as "abc" or "1", makes the
                    // Version constructor throw and fails deserialization of the policy.
                    Version = new Version(value);
                }
            }
        }

        /// <summary>
        /// Policy name
        /// </summary>
        [XmlElement("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Policy GUID
        /// </summary>
        [XmlElement("PolicyGuid")]
        public Guid Guid { get; set; }

        /// <summary>
        /// When the policy is created
        /// </summary>
        [XmlElement("UtcCreatedDate")]
        public DateTime? UtcCreatedDate { get; set; }

        /// <summary>
        /// Action about how to pin knobs
        /// </summary>
        [XmlElement("KnobAction")]
        public KnobSettings.KnobAction KnobAction { get; set; }
    }
}
