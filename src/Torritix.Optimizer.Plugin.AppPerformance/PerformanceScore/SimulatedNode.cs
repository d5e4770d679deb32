/*
 * XML-serializable classes that mirror a simulated workload config. A Workload root holds a
 * Plugins list and repeated T nodes, and each T holds CPU or Storage load elements.
 * ScoreCalculator deserializes a template into SimulatedWorkload, appends a plugin and a CPU node,
 * and serializes it back.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RalveZa.Plugin.AppPerformance.PerformanceScore
{
    public class SimulatedNode
    {
        /// <summary>
        /// The two XmlElement attributes choose the element name from the runtime type. A
        /// SimulatedCpu is written as CPU and a SimulatedStorage as Storage, and each is read back
        /// into the matching type.
        /// </summary>
        [XmlElement(typeof(SimulatedCpu), ElementName = "CPU"),
        XmlElement(typeof(SimulatedStorage), ElementName = "Storage")]
        public List<SimulatedData> Data;
    }

    [Serializable]
    public abstract class SimulatedData { }

    [Serializable]
    public class SimulatedCpu : SimulatedData
    {
        [XmlAttribute("DurationMinutes")]
        public int DurationMinutes { get; set; }

        [XmlElement("Utilization")]
        public SimulatedCpuUtilization Utilization { get; set; }
    }

    [Serializable]
    public class SimulatedCpuUtilization
    {
        /// <summary>
        /// XmlText makes the utilization the element's text, as in &lt;Utilization
        /// AllLogicalProcessors="true" ThreadMultiplier="2"&gt;40.5&lt;/Utilization&gt;.
        /// </summary>
        [XmlText]
        public double Value;

        [XmlAttribute("AllLogicalProcessors")]
        public bool AllLogicalProcessors { get; set; }

        [XmlAttribute("ThreadMultiplier")]
        public int ThreadMultiplier { get; set; }
    }

    [Serializable]
    public class SimulatedPluginAssembly
    {
        [XmlAttribute("Name")]
        public String Name { get; set; }

        /// <summary>
        /// The property Dll is written as the attribute DLL.
        /// </summary>
        [XmlAttribute("DLL")]
        public String Dll { get; set; }
    }

    [Serializable]
    public class SimulatedPlugins
    {
        [XmlElement("Plugin")]
        public List<SimulatedPluginAssembly> Plugins { get; set; }
    }

    [Serializable]
    public class SimulatedStorage : SimulatedData
    {
        [XmlAttribute("DurationMinutes")]
        public int DurationMinutes { get; set; }

        [XmlElement("BlockSizeKB")]
        public SimulatedStorageBlockSize SimulatedStorageBlockSize { get; set; }

        [XmlElement("RWRatio")]
        public SimulatedStorageRWRatio RWRatio { get; set; }

        [XmlElement("FileSizeKB")]
        public uint FileSizeKB { get; set; }

        [XmlElement("RandomOrSeq")]
        public String RandomOrSeq { get; set; }

        [XmlElement("FlushEachWrite")]
        public int FlushEachWrite { get; set; }

        [XmlElement("InvalidateCacheAfterEachOperation")]
        public int InvalidateCacheAfterEachOperation { get; set; }

        [XmlElement("AsyncIO")]
        public int AsyncIO { get; set; }

        /// <summary>
        /// XmlSerializer keeps these initializer values when the element is absent, so a Storage
        /// entry without PrioritizeDuration or IODepth reads them as 1.
        /// </summary>
        [XmlElement("PrioritizeDuration")]
        public int PrioritizeDuration { get; set; } = 1;

        [XmlElement("IODepth")]
        public uint IODepth { get; set; } = 1;
    }

    [Serializable]
    public class SimulatedStorageBlockSize
    {
        [XmlText]
        public uint Value;

        [XmlAttribute("Range")]
        public uint Range { get; set; }
    }

    [Serializable]
    public class SimulatedStorageRWRatio
    {
        [XmlText]
        public uint Value;

        [XmlAttribute("Idle")]
        public uint Idle { get; set; }
    }

    [Serializable, XmlRoot("Workload")]
    public class SimulatedWorkload
    {
        [XmlElement("Plugins")]
        public SimulatedPlugins DllNodes { get; set; }

        /// <summary>
        /// Each T element becomes one entry of this list; a T may hold several CPU and Storage
        /// elements.
        /// </summary>
        [XmlElement("T")]
        public List<SimulatedNode> SimulatedNode { get; set; }
    }
}
