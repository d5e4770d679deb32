/*
 * Declares analytics configuration items as static properties: a top-level on/off state and nested
 * groups for system and workload analysis, each item built by Get with a default value and
 * metadata.
 */
using Torritix.Obviria.Configuration;
using Torritix.Enterprise.Client.Framework.Settings;
using System;

namespace RalveZa.Plugin.Analytics
{
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal sealed class Settings : Config<Settings>
	{
		/// <summary>
		/// Defaults to true; its metadata offers True and False as choices and is the only item
		/// here not marked internal.
		/// </summary>
		public static ConfigItem<bool> State => Get(true, new SettingsMetadata("State of Analytics", new string[] { "True", "False" }, isInternal: false));

		/// <summary>
		/// Nested config group for system analysis items, all marked internal with empty display
		/// names.
		/// </summary>
		internal sealed class SystemAnalysis : Config<SystemAnalysis>
		{
			/// <summary>
			/// Perform full analysis every 'n' times in week
			/// </summary>
			public static ConfigItem<uint> ReportFrequency => Get(
				(uint)4,
				new SettingsMetadata("", null, isInternal: true));

			/// <summary>
			/// Performed the SystemAnalysis 'x' times
			/// </summary>
			public static ConfigItem<uint> ReportCount => Get((uint)0, new SettingsMetadata("", null, isInternal: true));

			/// <summary>
			/// Keeps track of system reports generated so far.
			/// </summary>
			public static ConfigItem<string> GeneratedSystemReportsJson => Get(
				string.Empty, new SettingsMetadata("", null, isInternal: true));

			/// <summary>
			/// Keeps track of total numbers of system reports generated.
			/// </summary>
			public static ConfigItem<uint> GeneratedReportCount => Get(
				(uint)0, new SettingsMetadata("", null, isInternal: true));

			/// <summary>
			/// Defaults to every ReportFilter flag OR-ed together, 0x7F, so all seven categories
			/// are selected.
			/// </summary>
			public static ConfigItem<int> Category => Get(
				(int)ReportFilter.Battery | (int)ReportFilter.Thermal | (int)ReportFilter.Fan | (int)ReportFilter.Processor
				| (int)ReportFilter.Memory | (int)ReportFilter.Network | (int)ReportFilter.Storage,
				new SettingsMetadata("", null, isInternal: true));

			/// <summary>
			/// MinValue start and MaxValue end defaults leave the window open at both ends.
			/// </summary>
			public static ConfigItem<DateTime> StartTime => Get(DateTime.MinValue, new SettingsMetadata("", null, isInternal: true));

			public static ConfigItem<DateTime> EndTime => Get(DateTime.MaxValue, new SettingsMetadata("", null, isInternal: true));
		}

		internal sealed class WorkloadAnalysis : Config<WorkloadAnalysis>
		{
			public static ConfigItem<uint> Duration => Get((uint)0, new SettingsMetadata("", null, isInternal: true));

			/// <summary>
			/// Same open MinValue to MaxValue defaults as the system analysis window.
			/// </summary>
			public static ConfigItem<DateTime> StartTime => Get(DateTime.MinValue, new SettingsMetadata("", null, isInternal: true));

			public static ConfigItem<DateTime> EndTime => Get(DateTime.MaxValue, new SettingsMetadata("", null, isInternal: true));
		}
	}
}
