/*
 * XML-serializable records of a profile's before and after scores, plus thread and CPU-use
 * figures. The Xml attributes map these onto XML attributes and child elements.
 */
using System;
using System.Xml.Serialization;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{
    [Serializable]
    public sealed class ProfileSimulatedData
    {
        [XmlAttribute("HTValid")]
        public bool HTValid { get; set; }
        [XmlAttribute("HT")]
        public double HT { get; set; }
        [XmlAttribute("ThreadMultiplier")]
        public int ThreadMultiplier { get; set; }
        [XmlAttribute("AvgCpuUtilization")]
        public double AvgCpuUtilization { get; set; }
        [XmlAttribute("WorkloadType")]
        public int WorkloadType { get; set; }
        /// <summary>
        /// Initialized so that a newly built object, or one deserialized without this element, has
        /// a score object rather than null.
        /// </summary>
        [XmlElement("BeforeScore")]
        public ProfileScore BeforeScore { get; set; } = new ProfileScore();
        [XmlElement("AfterScore")]
        public ProfileScore AfterScore { get; set; } = new ProfileScore();
    }

    [Serializable]
    public class ProfileScore
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor. It leaves Runs at 0 and both scores
        /// at their -1 initializers.
        /// </summary>
        public ProfileScore()
        {
        }

        /// <summary>
        /// Scores left out of the call default to -1, the same as the property initializers, so a
        /// partly filled instance matches a parameterless one.
        /// </summary>
        public ProfileScore(int runs, int cpuScore = -1, int storageScore = -1)
        {
            Runs = runs;
            CpuScore = cpuScore;
            StorageScore = storageScore;
        }

        [XmlElement("Runs")]
        public int Runs { get; set; }
        [XmlElement("CpuScore")]
        public int CpuScore { get; set; } = -1;
        [XmlElement("StorageScore")]
        public int StorageScore { get; set; } = -1;
    }
}
