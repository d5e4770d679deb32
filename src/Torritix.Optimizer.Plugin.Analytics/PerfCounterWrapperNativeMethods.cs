namespace RalveZa.Plugin.Analytics
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    using System.Security.Authentication;
    using Torritix.Obviria.Logger;
    using Torritix.Enterprise.Client.Framework;

    /// <summary>
    /// Class that wraps the native dll calls
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class PerfCounterWrapperNativeMethods : IPerfCounterWrapper
    {
        private const int E_FAIL = unchecked((int)0x80004005);
        private const string DLL_NAME = "Plugins\\Analytics\\PerfCounterWrapper\\perfCounterWrapper.dll";
        private static readonly ILog _Logger = Torritix.Obviria.Logger.LogManager.GetLogger(typeof(PerfCounterWrapperNativeMethods));

        /// <summary>
        /// Initializes static members of the <see cref="PerfCounterWrapperNativeMethods" /> class.
        /// </summary>
        /// <exception cref="System.Exception">Initializes static members of the <see cref="PerfCounterWrapperNativeMethods" /> class</exception>
        static PerfCounterWrapperNativeMethods()
        {
            try
            {
                using (new UnmanagedDllReference(DLL_NAME))
                {
                }
            }
            catch (AuthenticationException e)
            {
                _Logger.Fatal($"PerfCounterWrapperNativeMethods: No valid signature found on {DLL_NAME}", e);
                throw;
            }
        }

        /// <summary>
        /// Starts collecting performance counters
        /// </summary>
        /// <param name="timeout">The timeout(in units of seconds) after which the performance counters collection will be ended automatically</param>
        /// <returns>0 for success, -1 for failure</returns>
        [DllImport(DLL_NAME, EntryPoint = "StartCollectPerformanceCounter", CallingConvention = CallingConvention.StdCall)]
        static extern int StartCollectPerformanceCounterNative(uint timeout);

        /// <summary>
        /// Ends collecting performance counters, needed if the Start call has a 0 timeout
        /// </summary>
        /// <returns>0 for success, -1 for failure</returns>
        [DllImport(DLL_NAME, EntryPoint = "StopCollectPerformanceCounter", CallingConvention = CallingConvention.StdCall)]
        static extern int StopCollectPerformanceCounterNative();

        /// <summary>
        /// Gets the top n performance counters from the performance counters report
        /// </summary>
        /// <param name="reportSize">(OUT) Valid size of the report sheet that can be read with GetTopPerformance_GetData()</param>
        /// <param name="startTime">A BSTR of the start of the report, e.g. "2018-08-06 14:26:14"</param>
        /// <param name="endTime">A BSTR of the end of the report, e.g. "2018-08-06 15:17:03"</param>
        /// <returns>The index of the next report sheet</returns>
        [DllImport(DLL_NAME, EntryPoint = "GetTopPerformance_OpenReport", CallingConvention = CallingConvention.StdCall)]
        static extern int GetTopPerformance_OpenReportNative(out uint reportSize, [MarshalAs(UnmanagedType.BStr)] out string startTime, [MarshalAs(UnmanagedType.BStr)] out string endTime);

        /// <summary>
        /// Gets the top n performance counters from the performance counters report
        /// </summary>
        /// <param name="index">0 to (GetTopPerformance_OpenReport reportSize value - 1)</param>
        /// <param name="cpuUtilTopN">A performance counter Info array of size 10</param>
        /// <param name="cpuUtilSize">(OUT) Valid size of the cpu util array</param>
        /// <param name="memoryTopN">A performance counter Info array of size 10</param>
        /// <param name="memorySize">(OUT) Valid size of the memory array</param>
        /// <param name="gpuUtilTopN">A performance counter Info array of size 10</param>
        /// <param name="gpuUtilSize">(OUT) Valid size of the gpu util array</param>
        /// <param name="gpuMemoryTopN">A performance counter Info array of size 10</param>
        /// <param name="gpuMemorySize">(OUT) Valid size of the gpu memory array</param>
        /// <param name="diskReadTopN">A performance counter Info array of size 10</param>
        /// <param name="diskReadSize">(OUT) Valid size of the disk read array</param>
        /// <param name="diskWriteTopN">A performance counter Info array of size 10</param>
        /// <param name="diskWriteSize">(OUT) Valid size of the disk write array</param>
        /// <param name="samplingTime">A BSTR of the sampling time, e.g. "2018-08-06 14:26:14"</param>
        /// <returns>0 for success, -1 for failure</returns>
        [DllImport(DLL_NAME, EntryPoint = "GetTopPerformance_GetData", CallingConvention = CallingConvention.StdCall)]
        static extern int GetTopPerformance_GetDataNative(uint index, [Out, In, MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(ProcessInfoMarshaler))] ProcessInfo[] cpuUtilTopN, out uint cpuUtilSize, [Out, In, MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(ProcessInfoMarshaler))] ProcessInfo[] memoryTopN, out uint memorySize, [Out, In, MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(ProcessInfoMarshaler))] ProcessInfo[] gpuUtilTopN, out uint gpuUtilSize, [Out, In, MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(ProcessInfoMarshaler))] ProcessInfo[] gpuMemoryTopN, out uint gpuMemorySize, [Out, In, MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(ProcessInfoMarshaler))] ProcessInfo[] diskReadTopN, out uint diskReadSize, [Out, In, MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(ProcessInfoMarshaler))] ProcessInfo[] diskWriteTopN, out uint diskWriteSize, [MarshalAs(UnmanagedType.BStr)] out string samplingTime);

        /// <summary>
        /// Releases the performance counters report that was opened (Otherwise a memory leak results)
        /// </summary>
        /// <returns>0 for success, -1 for failure</returns>
        [DllImport(DLL_NAME, EntryPoint = "GetTopPerformance_ReleaseReport", CallingConvention = CallingConvention.StdCall)]
        static extern int GetTopPerformance_ReleaseReportNative();

        /// <summary>
        /// Call native equivalent of StartCollectPerformanceCounter
        /// </summary>
        /// <param name="timeout">timeout(in units of seconds)</param>
        /// <returns>0 for success, -1 for failure</returns>
        public int StartCollectPerformanceCounter(uint timeout)
        {
            try
            {
                return StartCollectPerformanceCounterNative(timeout);
            }
            catch (Exception e)
            {
                _Logger.Error(string.Format("{0}: Call native function failed {1}", nameof(StartCollectPerformanceCounter), e));
            }

            return E_FAIL;
        }

        /// <summary>
        /// Call native equivalent of StopCollectPerformanceCounter
        /// </summary>
        /// <returns>0 for success, -1 for failure</returns>
        public int StopCollectPerformanceCounter()
        {
            try
            {
                return StopCollectPerformanceCounterNative();
            }
            catch (Exception e)
            {
                _Logger.Error(string.Format("{0}: Call native function failed {1}", nameof(StopCollectPerformanceCounter), e));
            }

            return E_FAIL;
        }

        /// <summary>
        /// Call native equivalent of GetTopPerformance_OpenReport
        /// </summary>
        /// <param name="reportSize">Out param. Valid size of the report sheet</param>
        /// <param name="startTime">The start time</param>
        /// <param name="endTime">The end time</param>
        /// <returns>0 for success, -1 for failure</returns>
        public int OpenTopPerformanceReport(out uint reportSize, out string startTime, out string endTime)
        {
            reportSize = 0;
            startTime = string.Empty;
            endTime = string.Empty;
            try
            {
                return GetTopPerformance_OpenReportNative(out reportSize, out startTime, out endTime);
            }
            catch (Exception e)
            {
                _Logger.Error(string.Format("{0}: Call native function failed {1}", nameof(OpenTopPerformanceReport), e));
            }

            return E_FAIL;
        }

        /// <summary>
        /// Call native equivalent of GetTopPerformance_GetData
        /// </summary>
        /// <param name="index">0 to (GetTopPerformance_OpenReport reportSize value - 1)</param>
        /// <param name="cpuUtilTopN">(IN/OUT) cpu util performance counter info array</param>
        /// <param name="cpuUtilSize">(OUT param)Valid size of the cpu util array</param>
        /// <param name="memoryTopN">(IN/OUT) memory performance counter info array</param>
        /// <param name="memorySize">(OUT param) Valid size of the memory array</param>
        /// <param name="gpuUtilTopN">(IN/OUT) gpu util performance counter info array</param>
        /// <param name="gpuUtilSize">(OUT param) Valid size of the gpu util array</param>
        /// <param name="gpuMemoryTopN">(IN/OUT) gpu memory performance counter info array</param>
        /// <param name="gpuMemorySize">(OUT param) Valid size of the gpu memory array</param>
        /// <param name="diskReadTopN">(IN/OUT) disk read performance counter info array</param>
        /// <param name="diskReadSize">(OUT param) Valid size of the disk read array</param>
        /// <param name="diskWriteTopN">(IN/OUT) disk write performance counter info array</param>
        /// <param name="diskWriteSize">(OUT param) Valid size of the disk write array</param>
        /// <param name="samplingTime">(OUT param) A BSTR of the sampling time, e.g. "2018-08-06 14:26:14"</param>
        /// <returns>0 for success, -1 for failure</returns>
        public int GetTopPerformanceData(uint index, ref ProcessInfo[] cpuUtilTopN,  out uint cpuUtilSize, ref ProcessInfo[] memoryTopN, out uint memorySize, ref ProcessInfo[] gpuUtilTopN, out uint gpuUtilSize, ref ProcessInfo[] gpuMemoryTopN, out uint gpuMemorySize, ref ProcessInfo[] diskReadTopN, out uint diskReadSize, ref ProcessInfo[] diskWriteTopN, out uint diskWriteSize, out string samplingTime)
        {
            cpuUtilSize = 0;
            memorySize = 0;
            gpuUtilSize = 0;
            gpuMemorySize = 0;
            diskReadSize = 0;
            diskWriteSize = 0;
            samplingTime = string.Empty;
            try
            {
                return GetTopPerformance_GetDataNative(index, cpuUtilTopN, out cpuUtilSize, memoryTopN, out memorySize, gpuUtilTopN, out gpuUtilSize, gpuMemoryTopN, out gpuMemorySize, diskReadTopN, out diskReadSize, diskWriteTopN, out diskWriteSize, out samplingTime);
            }
            catch (Exception e)
            {
                _Logger.Error(string.Format("{0}: Call native function failed {1}", nameof(GetTopPerformanceData), e));
            }

            return E_FAIL;
        }

        /// <summary>
        /// Call native equivalent of GetTopPerformance_ReleaseReport
        /// </summary>
        /// <returns>0 for success, -1 for failure</returns>
        public int ReleaseTopPerformanceReport()
        {
            try
            {
                return GetTopPerformance_ReleaseReportNative();
            }
            catch (Exception e)
            {
                _Logger.Error(string.Format("{0}: Call native function failed {1}", nameof(ReleaseTopPerformanceReport), e));
            }

            return E_FAIL;
        }
    }
}
