/*
 * Shared enums and a callback delegate for analytics.
 */
namespace RalveZa.Plugin.Analytics
{
	internal enum CacheLevel : ushort
	{
		/// <summary>
		/// Level2 and Level3 take 4 and 5.
		/// </summary>
		Level1 = 3,
		Level2,
		Level3
	}

	public enum ReportType
	{
		Workload,
		System
	}

	public enum ReportProgressBarToastAction
	{
		StopWorkloadAnalysis,
		StopSystemAnalysis
	}

	public delegate void AnalysisFinishedCallback();

}
