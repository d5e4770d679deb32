namespace RalveZa.Plugin.Analytics
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Class to hold memory utilizations and pagePerSeconds collected over a time interval
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class MemoryWorkload
    {
        /// <summary>
        /// Gets the MemoryUtilization dictionary
        /// </summary>
        /// <value>The MemoryUtilization container</value>
        public System.Collections.Generic.SortedDictionary<double, double> Utilizations { get; } =
            new System.Collections.Generic.SortedDictionary<double, double>();

        /// <summary>
        /// Gets the PagePerSeconds dictionary
        /// </summary>
        /// <value>The PagePerSeconds container</value>
        public System.Collections.Generic.SortedDictionary<double, double> PagePerSeconds { get; } =
            new System.Collections.Generic.SortedDictionary<double, double>();

        /// <summary>
        /// Gets the PerformanceMemoryUtilization container.
        /// </summary>
        /// <value>The top ten processes with highest CommittedBytes ValueBetweenMaxAndMin</value>
        public System.Collections.Generic.SortedDictionary<double, PerformanceCounter[]> PerformanceUtilizations
        {
            // Get-only: the map lives as long as the workload and is filled in place. Each key
            // holds one array, so storing again at a key through the indexer replaces the whole
            // array instead of merging entries.
            get;
        } = new System.Collections.Generic.SortedDictionary<double, PerformanceCounter[]>();
    }
}
