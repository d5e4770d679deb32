/*
 * Builds a telemetry event for a generated analytics report and converts it implicitly into a
 * ComplexEvent with a fixed tag and four string fields.
 */
using RalveZa.Contract.Telemetry;
using System.Collections.Generic;

namespace RalveZa.Plugin.Analytics
{
	internal sealed class TelemetryReportGeneratedEvent
	{
		public string Tag { get; }
		public string Type { get; }
		public uint Duration { get; }
		public uint Count { get; }
		public string Action { get; }

		public TelemetryReportGeneratedEvent(string type, uint duration, uint count, string action)
		{
			// Tag is the same for every instance.
			Tag = "DO-UserAnalytics";
			Type = type;
			Duration = duration;
			Count = count;
			Action = action;
		}

		/// <summary>
		/// Numbers become plain decimal strings, so Duration 120 and Count 3 yield "120" and "3";
		/// Type and Action pass through unchanged.
		/// </summary>
		public static implicit operator ComplexEvent(TelemetryReportGeneratedEvent @event)
			=> new ComplexEvent(
				new EventTag(@event.Tag),
				new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("AnalyticsReportType", @event.Type),
					new KeyValuePair<string, string>("AnalyticsReportDuration", @event.Duration.ToString()),
					new KeyValuePair<string, string>("AnalyticsReportCount", @event.Count.ToString()),
					new KeyValuePair<string, string>("AnalyticsReportAction", @event.Action)
				});
	}
}
