/*
 * Holds GPU sample series, each a SortedDictionary keyed by double so entries enumerate in
 * ascending key order; counter snapshots store an array per key.
 */
using LorveVan;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Plugin.Analytics
{
	[ExcludeFromCodeCoverage]
	public class GpuWorkload
	{
		/// <summary>
		/// Properties are get-only, so callers fill these shared instances; an indexer write on an
		/// existing key replaces its value.
		/// </summary>
		public SortedDictionary<double, double> Utilizations { get; } = new SortedDictionary<double, double>();
		public SortedDictionary<double, double> Memories { get; } = new SortedDictionary<double, double>();
		public SortedDictionary<double, double> Temperatures { get; } = new SortedDictionary<double, double>();
		public SortedDictionary<double, double> FanSpeeds { get; } = new SortedDictionary<double, double>();
		public SortedDictionary<double, PerformanceCounter[]> PerformanceUtilizations { get; } = new SortedDictionary<double, PerformanceCounter[]>();
		public SortedDictionary<double, PerformanceCounter[]> PerformanceMemoryUtilizations { get; } = new SortedDictionary<double, PerformanceCounter[]>();
	}
}
