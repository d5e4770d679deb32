using Torritix.Obviria.FrameworkCore;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ServiceModel;
namespace RalveZa.Contract.AppPerformance
{
    /// <summary>
    /// Container for app profiles.
    /// </summary>
    [Serializable]
    [DataContractAttribute(Name = "AppProfile")]
    [TypeConverter(typeof(ObjectToStringConverter<AppProfile, AppProfilePropertyBuilder>))]
    public class AppProfile
    {
        /// <summary>
        /// App profile type.
        /// </summary>
        [DataMemberAttribute(Name = "Type")]
        public AppProfileType Type { get; set; }

        /// <summary>
        /// App profile GUID.
        /// </summary>
        [DataMemberAttribute(Name = "Guid")]
        public Guid Guid { get; set; }

        /// <summary>
        /// App profile name.
        /// </summary>
        [DataMemberAttribute(Name = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// App profile enabled flag.
        /// </summary>
        [DataMemberAttribute(Name = "Enabled")]
        public bool Enabled { get; set; }


        /// <summary>
        /// True if app profile was imported from file.
        /// </summary>
        [DataMemberAttribute(Name = "Imported")]
        public bool Imported { get; set; }

        /// <summary>
        /// The execution state of the app profile.
        /// </summary>
        [DataMemberAttribute(Name = "ExecutionState")]
        public AppProfileExecutionState ExecutionState { get; set; }

        /// <summary>
        /// True, if a reboot is needed.
        /// </summary>
        [DataMemberAttribute(Name = "NeedsReboot")]
        public bool NeedsReboot { get; set; }

        /// <summary>
        /// App profile priority.
        /// </summary>
        [DataMemberAttribute(Name = "Priority")]
        public int Priority { get; set; }

        /// <summary>
        /// Text description of profile changes.
        /// </summary>
        [DataMemberAttribute(Name = "Description")]
        public string Description { get; set; }

        /// <summary>
        /// If a generic application selected.
        /// </summary>
        [DataMemberAttribute(Name = "Generic")]
        public bool Generic { get; set; }

        /// <summary>
        /// App profile process name.
        /// </summary>
        [DataMemberAttribute(Name = "ProcessName")]
        public string ProcessName { get; set; }

        /// <summary>
        /// App profile process path.
        /// </summary>
        [DataMemberAttribute(Name = "ProcessPath")]
        public string ProcessPath { get; set; }
    }

    /// <summary>
    /// Builds the string form that the TypeConverter on AppProfile uses; one entry per data member,
    /// in declaration order.
    /// </summary>
    internal class AppProfilePropertyBuilder : PropertyBuilder
    {
        protected override void AppendProperties(object value)
        {
            // Any other type, or null, gives null here, and then nothing is appended.
            var profile = value as AppProfile;
            if (profile != null)
            {
                // An enum writes its member name, or the bare number for a value with no named
                // member.
                AppendProperty("Type", profile.Type.ToString());
                // An unset Guid (Guid.Empty) is written as empty text rather than as a GUID
                // string.
                AppendProperty("Guid", profile.Guid == Guid.Empty ? "" : profile.Guid.ToString());
                AppendProperty("Name", profile.Name);
                // These literals match bool.ToString output, so flags read the same as in the
                // other property builders.
                AppendProperty("Enabled", profile.Enabled ? "True" : "False");
                AppendProperty("Imported", profile.Imported ? "True" : "False");
                AppendProperty("ExecutionState", profile.ExecutionState.ToString());
                AppendProperty("NeedsReboot", profile.NeedsReboot ? "True" : "False");
                AppendProperty("Priority", profile.Priority.ToString());
                // Description, Name and ProcessName are passed through unchanged and may be null.
                AppendProperty("Description", profile.Description);
                AppendProperty("Generic", profile.Generic ? "True" : "False");
                AppendProperty("ProcessName", profile.ProcessName);
                // A null path is written as empty text.
                AppendProperty("ProcessPath", profile.ProcessPath ?? "");
            }
        }
    }
}
