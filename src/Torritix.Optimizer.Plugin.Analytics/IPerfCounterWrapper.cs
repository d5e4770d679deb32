/*
 * Interface for collecting performance counters and reading top-process data; every method returns
 * an int.
 */
namespace RalveZa.Plugin.Analytics
{
	public interface IPerfCounterWrapper
	{
		int StartCollectPerformanceCounter(uint timeout);
		int StopCollectPerformanceCounter();

		int OpenTopPerformanceReport(out uint reportSize, out string startTime, out string endTime);
		/// <summary>
		/// Six ref ProcessInfo arrays, one per category, each paired with an out size, plus the
		/// sample's time as a string.
		/// </summary>
		int GetTopPerformanceData(uint index, ref ProcessInfo[] cpuUtilTopN, out uint cpuUtilSize, ref ProcessInfo[] memoryTopN, out uint memorySize, ref ProcessInfo[] gpuUtilTopN, out uint gpuUtilSize, ref ProcessInfo[] gpuMemoryTopN, out uint gpuMemorySize, ref ProcessInfo[] diskReadTopN, out uint diskReadSize, ref ProcessInfo[] diskWriteTopN, out uint diskWriteSize, out string samplingTime);
		int ReleaseTopPerformanceReport();
	}
}
