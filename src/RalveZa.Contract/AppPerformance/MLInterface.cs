using Torritix.Obviria.FrameworkCore;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace RalveZa.Contract.AppPerformance
{
    /// <summary>
    /// Container for app learning data.
    /// </summary>
    [Serializable]
    [DataContractAttribute(Name = "AppLearningData")]
    [TypeConverter(typeof(ObjectToStringConverter<AppLearningData, AppLearningDataPropertyBuilder>))]
    public class AppLearningData
    {
        /// <summary>
        /// App profile name.
        /// </summary>
        [DataMemberAttribute(Name = "Name")]
        public string Name { get; set; }

        /// <summary>
        /// App profile GUID.
        /// </summary>
        [DataMemberAttribute(Name = "ProfileGuid")]
        public Guid ProfileGuid { get; set; }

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

        /// <summary>
        /// App profile priority.
        /// </summary>
        [DataMemberAttribute(Name = "Priority")]
        public int Priority { get; set; }

        /// <summary>
        /// App profile learning status.
        /// </summary>
        [DataMemberAttribute(Name = "Status")]
        public LearningAppStatus Status { get; set; }

        /// <summary>
        /// App profile percent learning completed.
        /// </summary>
        [DataMemberAttribute(Name = "PercentLearned")]
        public double PercentLearned { get; set; }

        /// <summary>
        /// App profile benchmark complete.
        /// </summary>
        [DataMemberAttribute(Name = "IsBenchmarkFinished")]
        public bool IsBenchmarkFinished { get; set; }

        /// <summary>
        /// App profile CPU percent score.
        /// </summary>
        [DataMemberAttribute(Name = "CpuPercentScore")]
        public double CpuPercentScore { get; set; }

        /// <summary>
        /// App profile Storage (IO) percent score.
        /// </summary>
        [DataMemberAttribute(Name = "StoragePercentScore")]
        public double StoragePercentScore { get; set; }

        /// <summary>
        /// App profile overall percent score.
        /// </summary>
        [DataMemberAttribute(Name = "OverallPercentScore")]
        public double OverallPercentScore { get; set; }
    }

    /// <summary>
    /// Builds the string form that the TypeConverter on AppLearningData uses; one entry per data
    /// member, in declaration order.
    /// </summary>
    internal class AppLearningDataPropertyBuilder : PropertyBuilder
    {
        protected override void AppendProperties(object value)
        {
            // Any other type, or null, gives null here, and then nothing is appended.
            var learningData = value as AppLearningData;
            if (learningData != null)
            {
                AppendProperty("Name", learningData.Name);
                // An unset ProfileGuid (Guid.Empty) is written as empty text rather than as a GUID
                // string.
                AppendProperty("ProfileGuid", learningData.ProfileGuid == Guid.Empty ? "" : learningData.ProfileGuid.ToString());
                AppendProperty("ProcessName", learningData.ProcessName);
                // A null path is written as empty text; Name and ProcessName above are passed
                // through as they are.
                AppendProperty("ProcessPath", learningData.ProcessPath ?? "");
                AppendProperty("Priority", learningData.Priority.ToString());
                AppendProperty("Status", learningData.Status.ToString());
                // "P" multiplies by 100 and uses the invariant culture's two decimals and " %"
                // suffix, so 0.875 is written as "87.50 %" on every machine.
                AppendProperty("PercentLearned", learningData.PercentLearned.ToString("P", CultureInfo.InvariantCulture));
                // bool.ToString gives "True" or "False".
                AppendProperty("IsBenchmarkFinished", learningData.IsBenchmarkFinished.ToString());
                AppendProperty("CpuPercentScore", learningData.CpuPercentScore.ToString("P", CultureInfo.InvariantCulture));
                AppendProperty("StoragePercentScore", learningData.StoragePercentScore.ToString("P", CultureInfo.InvariantCulture));
                AppendProperty("OverallPercentScore", learningData.OverallPercentScore.ToString("P", CultureInfo.InvariantCulture));
            }
        }
    }
}
