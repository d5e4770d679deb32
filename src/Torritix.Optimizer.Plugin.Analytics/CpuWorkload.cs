/*
 * Groups four get-only maps, each keyed by a double and kept in ascending key order by
 * SortedDictionary, so enumeration returns entries sorted by key.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Plugin.Analytics
{
    [ExcludeFromCodeCoverage]
    public class CpuWorkload
    {
        public SortedDictionary<double, double> Utilizations { get; } = new SortedDictionary<double, double>();
        public SortedDictionary<double, double> Temperatures { get; } = new SortedDictionary<double, double>();
        public SortedDictionary<double, double> Turbos { get; } = new SortedDictionary<double, double>();
        /// <summary>
        /// Unlike the other three maps, each key here maps to an array of counters rather than a
        /// single value.
        /// </summary>
        public SortedDictionary<double, PerformanceCounter[]> PerformanceUtilizations { get; } = new SortedDictionary<double, PerformanceCounter[]>();
    }
}
