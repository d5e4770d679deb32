/*
 * Covers tracing control, report retrieval and deletion, processing status, hardware details and
 * install state, split by ReportType so workload and system analyses are driven through one
 * interface.
 */
using RalveZa.Contract.Analytics;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalveZa.Plugin.Analytics
{
	public interface IDdvWrapper
	{
		/// <summary>
		/// The callback type takes no arguments, so the finish notification carries no report data.
		/// </summary>
		void EnableTracing(ReportType type, AnalysisFinishedCallback callback);
		Task DisableTracing(ReportType type, bool pauseDdvProcess = false);

		string GetWorkloadReport();
		void DeleteWorkloadReport();
		bool IsWorkloadProcessing();

		bool IsSystemProcessing();
		List<SystemReport> GetSystemReports();
		void DeleteSystemReports();

		void GetAllProcessorInformation(out string name, out int socketCount, out int coreCount, out bool hyperThreadingEnabled, out uint l1CacheSize, out uint l2CacheSize, out uint l3CacheSize, out int logicalProcessorCount);
		void GetSystemInformation(out string systemName, out string serviceTag, out string processor, out string memory, out string graphics, out string display, out string disk, out string network);

		bool IsInstalled();
		bool IsInitialized();
	}
}
