using System.Collections.Generic;

namespace RalveZa.Plugin.AppPerformance.PerformanceScore
{
    /// <summary>
    /// Represents the DLL wrapper for the application performene analyzer Dll.
    /// This interface contains the functions available in the AppPerfAnalyzer DLL including the function parameters.
    /// </summary>
    public interface IAppPerfAnalyzerWrapper
    {
        /// <summary>
        /// Run and measure any workload that is given by an XML file
        /// </summary>
        /// <param name="configFile">An XML file specifying the types of benchmarks to run</param>
        /// <param name="isHighPriority">true if dummy workloads (benchmarks in the config file) need to run at high priority compared to other Windows processes</param>
        /// <param name="scores">A dictionary receiving the performance scores for the workload</param>
        /// <returns>Whether the workload ran successfully</returns>
        bool RunDummyWorkload(string configFile, bool isHighPriority, Dictionary<string, int> scores);
    }
}
