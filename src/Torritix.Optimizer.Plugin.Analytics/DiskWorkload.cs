namespace RalveZa.Plugin.Analytics
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// The DiskWorkload class
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DiskWorkload
    {
        /// <summary>
        /// Gets the reads container.
        /// </summary>
        /// <value>Operations performed (in Operations per seconds)</value>
        public System.Collections.Generic.SortedDictionary<double, double> Reads { get; } =
            new System.Collections.Generic.SortedDictionary<double, double>();

        /// <summary>
        /// Gets the writes container.
        /// </summary>
        /// <value>Operations performed (in Operations per seconds)</value>
        public System.Collections.Generic.SortedDictionary<double, double> Writes { get; } =
            new System.Collections.Generic.SortedDictionary<double, double>();

        /// <summary>
        /// Gets the temperature container
        /// </summary>
        /// <value>Degree celsius</value>
        public System.Collections.Generic.SortedDictionary<double, double> Temperatures { get; } =
            new System.Collections.Generic.SortedDictionary<double, double>();

        /// <summary>
        /// Gets the performance read utilizations container
        /// Note: According to the rule disk utilization option is not enabled in the current phase
        /// </summary>
        /// <value>The top ten processes with highest disk utilization.</value>
        public System.Collections.Generic.SortedDictionary<double, PerformanceCounter[]>
            PerformanceReadUtilizations
        {
            // No setter, so this dictionary is created once with the object and never replaced;
            // callers fill it in place. Keys enumerate in ascending order, and Add with a key
            // already present throws, while the indexer overwrites that entry.
            get;
        } = new System.Collections.Generic.SortedDictionary<double, PerformanceCounter[]>();

        /// <summary>
        /// Gets the performance write utilizations container.
        /// Note: According to the rule disk utilization option is not enabled in the current phase
        /// </summary>
        /// <value>The top ten performance processes with highest disk utilization.</value>
        public System.Collections.Generic.SortedDictionary<double, PerformanceCounter[]>
            PerformanceWriteUtilizations
        {
            // Kept apart from the read map, so read and write entries at the same key never
            // collide; the same get-only, ascending-key and duplicate-key rules apply.
            get;
        } = new System.Collections.Generic.SortedDictionary<double, PerformanceCounter[]>();
    }
}
