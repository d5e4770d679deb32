/*
 * Runs two kinds of background analysis against a data-collection service: a timed workload
 * analysis and a series of periodic system reports. EnableTracing starts each kind as a Task.Run
 * worker that waits in one-minute slices, and DisableTracing either cancels it or, for system
 * runs, pauses it. Both kinds share a static reference count, so the service's performance mode is
 * turned on by the first active run and off by the last. System workers call an external summary
 * generator once per interval and keep the list of produced files as JSON in settings. Workload
 * workers only collect data; GetWorkloadReport later merges periodic records and top-process
 * samples into one XML report cached on disk. Window times, counts, toasts and telemetry pass
 * state between the calls, and the remaining methods read hardware and service facts from WMI, the
 * registry and the process list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Obviria.FrameworkCore;
using Torritix.Obviria.FrameworkCore.Serialization;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Logger;
using System.IO;
using System.Linq;
using System.Globalization;
using RalveZa.Contract.Analytics;
using Microsoft.VisualBasic.Devices;
using System.Text;
using System.Management;
using System.Security.Authentication;
using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract.Telemetry;
using RalveZa.Contract.Toast;
using Microsoft.Win32;
using LorveVan;
using System.Runtime.InteropServices;

namespace RalveZa.Plugin.Analytics
{
    /// <summary>
    /// A wrapper to manage DDV COM object and its process
    /// </summary>
    internal class DdvWrapper : IDdvWrapper
    {
        #region Define

        /// <summary>
        /// Names compared case-insensitively against top-process names; a matching entry is dropped
        /// from every process list in the workload report, so these processes never appear as top
        /// consumers.
        /// </summary>
        private static readonly string[] _ExcludedProcesses = new string[]
        {
            "ralveza", "ralveza.ui", "appperfanalyzer",
            "wavessvc64", "wavessyssvc64"
        };

        /// <summary>
        /// Folder that receives the summary XML files written by the external generator;
        /// EnableTracing creates it and DeleteSystemReports empties it.
        /// </summary>
        private static readonly string _SystemDataFolder = ApplicationData.GetLocalPathName(Path.Combine("Analytics", "SystemData"));
        private static readonly string _WorkloadDataFolder = ApplicationData.GetLocalPathName(Path.Combine("Analytics", "WorkloadData"));
        /// <summary>
        /// One fixed report path: GetWorkloadReport returns it unchanged whenever the file exists,
        /// so DeleteWorkloadReport must run before a new report can be built.
        /// </summary>
        private static readonly string _WorkloadReportPath = Path.Combine(_WorkloadDataFolder, "WorkloadReport.xml");

        /// <summary>
        /// The same client name is passed to both TurnOn and TurnOff of performance mode, so the
        /// two calls refer to the same registration.
        /// </summary>
        private const string CLIENT_NAME = "RalveZa";
        /// <summary>
        /// Capacity of each top-process array handed to the native wrapper per sample; the native
        /// size outputs say how many of these slots actually hold data.
        /// </summary>
        private const int TOP_PROCESS_NUMBER = 5;
        private const string AnalysisWorkloadCompleteToastFriendlyName = "AnalysisWorkloadComplete";
        private const string SystemAnalysisCompleteToastFriendlyName = "SystemAnalysisComplete";

        /// <summary>
        /// _Lock guards _DdvConsumers; both are static, so the count covers workload and system
        /// runs together.
        /// </summary>
        private static readonly object _Lock = new object();
        /// <summary>
        /// Number of active runs that need performance mode; 0 means this class has the mode
        /// switched off.
        /// </summary>
        private static int _DdvConsumers = 0;
        private static readonly ILog _Log = LogManager.GetLogger(typeof(DdvWrapper));
        /// <summary>
        /// Lazy, so the native wrapper is created on first use of _PerfCounter rather than when the
        /// type loads.
        /// </summary>
        private static readonly Lazy<IPerfCounterWrapper> _PerfCounterInstance = new Lazy<IPerfCounterWrapper>(() => new PerfCounterWrapperNativeMethods());
        private static readonly IDdvComWrapper _DdvComWrapper = DdvComWrapper.Instance;

        private static IPerfCounterWrapper _PerfCounter => _PerfCounterInstance.Value;

        #region Workload

        /// <summary>
        /// A new source and task are created for each workload run; StopWorkloadDdvProcessing
        /// disposes both and sets them to null.
        /// </summary>
        private CancellationTokenSource _WorkloadCancellationTokenSource;
        private Task _WorkloadTask;
        /// <summary>
        /// With no task yet, the null-conditional gives null, and null == false is false, so a
        /// never-started run reports not processing; a finished, cancelled or faulted task also
        /// reports false.
        /// </summary>
        public bool IsWorkloadProcessing() => _WorkloadTask?.IsCompleted == false;
        #endregion

        #region System

        /// <summary>
        /// The cancel source stops the run and still writes a partial last report; the pause source
        /// stops it without writing one. The composite source links both and is the only token the
        /// system worker observes.
        /// </summary>
        private System.Threading.CancellationTokenSource _SystemCancellationTokenSource;
        private System.Threading.CancellationTokenSource _SystemPauseTokenSource;
        private System.Threading.CancellationTokenSource _SystemCompositeTokenSource;
        private Task _SystemTask;
        /// <summary>
        /// Follows the same null and completion rules as IsWorkloadProcessing.
        /// </summary>
        public bool IsSystemProcessing() => _SystemTask?.IsCompleted == false;
        #endregion

        #endregion

        #region Property

        /// <summary>
        /// The list lives in settings as a JSON string. Each get deserializes a new list, so a
        /// caller that changes the list must assign it back to persist the change.
        /// </summary>
        private static List<SystemReport> GeneratedSystemReports
        {
            get
            {
                // An empty string stands for "no reports yet" and yields an empty list without
                // calling the deserializer.
                return (string)Settings.SystemAnalysis.GeneratedSystemReportsJson.Value != string.Empty
                    ? Json.Deserialize<List<SystemReport>>((string)Settings.SystemAnalysis.GeneratedSystemReportsJson.Value)
                    : new List<SystemReport>();
            }

            set
            {
                // Assigning null stores an empty string, which the getter reads back as an empty
                // list.
                Settings.SystemAnalysis.GeneratedSystemReportsJson.Value = value != null
                    ? Json.Serialize<List<SystemReport>>(value)
                    : string.Empty;
            }
        }
        #endregion

        #region Singleton
        [ExcludeFromCodeCoverage]
        public static IDdvWrapper Instance => _Instance.Value;
        /// <summary>
        /// Lazy with default settings builds the instance once, even under concurrent first access.
        /// The private constructor keeps this the only instance, so all callers share the task and
        /// token fields.
        /// </summary>
        private static readonly Lazy<IDdvWrapper> _Instance = new Lazy<IDdvWrapper>(() => new DdvWrapper());

        private DdvWrapper()
        {
        }
        #endregion

        #region Public Functions

        /// <summary>
        /// Validate that the file carries a valid signature
        /// </summary>
        /// <param name="path">The file path</param>
        private static void ValidateTorritixSigned(string path)
        {
            // The reference is constructed and disposed at once; the using block exists only for
            // the check made while it is constructed.
            try
            {
                using (new UnmanagedDllReference(path))
                {
                }
            }
            catch (AuthenticationException ex)
            {
                // An AuthenticationException is logged and rethrown, so GenerateReport stops
                // before starting the executable.
                _Log.Fatal("DdvWrapper: No valid signature found on " + path, ex);
                throw;
            }
        }

        /// <summary>
        /// Generate the report
        /// </summary>
        /// <param name="start">Start time</param>
        /// <param name="end">End time</param>
        /// <param name="summaryFileName">Summary file name</param>
        /// <param name="filter">Report filter flags</param>
        private void GenerateReport(DateTime start, DateTime end, string summaryFileName, ReportFilter filter)
        {
            // The generator is located in the service's installation folder and is checked again
            // before every run.
            string ddvSummaryGen = Path.Combine(_DdvComWrapper.GetInstallationFolder(), "ddvSummaryGen.exe");
            ValidateTorritixSigned(ddvSummaryGen);

            StringBuilder arguments = new StringBuilder();
            // The arguments are positional: the start and then the end, each written as
            // hours:minutes:seconds followed by month/day/year and a trailing space, then the
            // summary path, then any exclusions. Integers are zero padded, so a start at 9:05:03
            // reads "09:05:03".
            arguments
                .AppendFormat("{0:D2}:{1:D2}:{2:D2} {3:D2}/{4:D2}/{5:D4} ", start.Hour, start.Minute, start.Second, start.Month, start.Day, start.Year)
                .AppendFormat("{0:D2}:{1:D2}:{2:D2} {3:D2}/{4:D2}/{5:D4} ", end.Hour, end.Minute, end.Second, end.Month, end.Day, end.Year)
                .Append(summaryFileName).Append(' ');

            // Exclude the items that not expected
            foreach (ReportFilter flag in Enum.GetValues(filter.GetType()))
            {
                // Each enum member that is not set in filter is excluded. For example, if filter
                // holds only A of the members A and B, the arguments end with "-d B ".
                if ((filter & flag) == 0)
                {
                    arguments.AppendFormat("-d {0} ", flag.ToString());
                }
            }
            // Standard output is redirected, which requires UseShellExecute to be false, and the
            // process runs without a visible window.
            var startInfo = new ProcessStartInfo
            {
                Arguments = arguments.ToString(),
                FileName = ddvSummaryGen,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            Process p = new Process { StartInfo = startInfo };
            p.Start();
            // Output is drained before waiting. If the child filled the redirected pipe while
            // nothing read it, WaitForExit would block forever. The text itself is discarded.
            p.StandardOutput.ReadToEnd();
            // The exit code is never read; success is judged only by whether the summary file
            // exists.
            p.WaitForExit();

            // Check the file is created or not.
            if (File.Exists(summaryFileName))
            {
                // Read-modify-write of the settings list: deserialize it, append the new entry,
                // then serialize it back through the setter.
                List<SystemReport> reports = GeneratedSystemReports;

                reports.Add(new SystemReport()
                {
                    FilePath = summaryFileName,
                    StartTime = start,
                    EndTime = end
                });

                GeneratedSystemReports = reports;
                _Log.Info($"Generate report successfully with arguments {arguments.ToString()} ");
            }
            else
            {
                // Nothing is added to the list on failure, but the system worker still advances
                // its window and counts the report.
                _Log.Error(summaryFileName + " fail to generate.");
            }
        }

        /// <summary>
        /// Enable DDV analysis
        /// </summary>
        /// <param name="type">Tracing type</param>
        /// <param name="callback">The analysis finished callback</param>
        public void EnableTracing(ReportType type, AnalysisFinishedCallback callback)
        {
            // A call for a type whose run is already active does nothing, and the callback passed
            // with that call is never invoked.
            switch (type)
            {
                case ReportType.Workload:
                    if (!IsWorkloadProcessing())
                    {
                        _WorkloadCancellationTokenSource = new CancellationTokenSource();
                        _WorkloadTask = WorkloadDdvProcessing(_WorkloadCancellationTokenSource.Token);
                        // ContinueWith with no options runs the callback whatever the outcome:
                        // completed, cancelled by stop or pause, or faulted.
                        _WorkloadTask.ContinueWith((antecedent) => callback());
                    }
                    break;
                case ReportType.System:
                    if (!IsSystemProcessing())
                    {
                        // The external generator writes report files here, so the folder must
                        // exist before the run starts; a creation failure is logged and rethrown
                        // to the caller.
                        if (!Directory.Exists(_SystemDataFolder))
                        {
                            try
                            {
                                Directory.CreateDirectory(_SystemDataFolder);
                            }
                            catch
                            {
                                _Log.Error("Failed to create system data folder.");
                                throw;
                            }
                        }
                        // A GeneratedReportCount of 0 marks a fresh series, so any reports still
                        // listed belong to an earlier series and are cleared. A non-zero count
                        // means a paused series is resuming, and its list is kept.
                        ConfigValue<uint> generatedCount = Settings.SystemAnalysis.GeneratedReportCount.Value;
                        List<SystemReport> reports = GeneratedSystemReports;
                        if (reports.Count > 0 && (uint)generatedCount == 0)
                        {
                            reports.Clear();
                            GeneratedSystemReports = reports;
                        }
                        // New pause and cancel sources are created for each run. The composite
                        // source fires when either of them fires, so the worker can wait on a
                        // single handle.
                        _SystemPauseTokenSource = new CancellationTokenSource();
                        _SystemCancellationTokenSource = new CancellationTokenSource();
                        _SystemCompositeTokenSource = CancellationTokenSource.CreateLinkedTokenSource(_SystemPauseTokenSource.Token, _SystemCancellationTokenSource.Token);
                        // SystemDdvProcessing turns performance mode on synchronously, before the
                        // worker starts.
                        _SystemTask = SystemDdvProcessing(_SystemCompositeTokenSource.Token);
                        // The callback runs on any outcome, as in the workload case.
                        _SystemTask.ContinueWith((antecedent) => callback());
                    }
                    break;
            }
        }

        /// <summary>
        /// Disable DDV analysis.
        /// </summary>
        /// <param name="type">Workload or System</param>
        /// <param name="pauseDdvProcess">When pauseDdvProcess is true, stop function call PauseSystemDdvProcessing. </param>
        public async Task DisableTracing(ReportType type, bool pauseDdvProcess)
        {
            // Each branch awaits a method that returns at once when no run of that type is active,
            // so calling this while idle does nothing.
            if (type == ReportType.Workload)
            {
                await StopWorkloadDdvProcessing();
            }
            if (type == ReportType.System)
            {
                // Stopping cancels the cancel source, which makes the worker write one last report
                // for the partial period. Pausing cancels the pause source, which makes the worker
                // exit without writing a report and keeps GeneratedReportCount for a later resume.
                if (!pauseDdvProcess)
                {
                    //Stop system analysis and closed all ddv process.
                    await StopSystemDdvProcessing();
                }
                else
                {
                    //Generate the final system report and pause all ddv process.
                    await PauseSystemDdvProcessing();
                }
            }
        }

        /// <summary>
        /// Stops the ddv workload report processing
        /// </summary>
        private async Task StopWorkloadDdvProcessing()
        {
            // Check if performance report is processing
            if (!IsWorkloadProcessing())
            {
                return;
            }

            // Performance mode is released before cancelling, because a cancelled worker skips its
            // own release.
            TurnOffPerformanceMode();

            try
            {
                // Cancel also signals the token's wait handle, so the worker's one-minute wait
                // ends at once.
                _WorkloadCancellationTokenSource.Cancel();
                // The worker ends with ThrowIfCancellationRequested, so a cancelled run surfaces
                // here as OperationCanceledException. TaskCanceledException derives from it, which
                // covers a task cancelled before it started. Other exceptions pass through after
                // the finally block.
                await _WorkloadTask;
            }
            catch (OperationCanceledException)
            {
                _Log.Debug("Workload analysis is cancelled");
            }
            finally
            {
                // Counter collection is stopped here because the worker stops it only when a run
                // reaches its full duration.
                _PerfCounter.StopCollectPerformanceCounter();
                // The awaited task is complete on every path that reaches this point, as
                // Task.Dispose requires.
                _WorkloadTask.Dispose();
                _WorkloadTask = null;
            }
            _WorkloadCancellationTokenSource.Dispose();
            _WorkloadCancellationTokenSource = null;
        }

        /// <summary>
        /// Stops the ddv system report processing
        /// </summary>
        private async Task StopSystemDdvProcessing()
        {
            // Check if performance report is processing
            if (!IsSystemProcessing())
            {
                return;
            }

            // Released before cancelling, for the same reason as in StopWorkloadDdvProcessing.
            TurnOffPerformanceMode();

            try
            {
                // The worker takes its cancel path: currentTime becomes now and, because the pause
                // source is not cancelled, it writes a final report from its current start to now
                // before exiting.
                _SystemCancellationTokenSource.Cancel();
                await _SystemTask;
            }
            catch (OperationCanceledException)
            {
                _Log.Debug("System analysis is cancelled");
            }
            finally
            {
                _SystemTask.Dispose();
                _SystemTask = null;
            }
            // The pause source is left in place; EnableTracing replaces it on the next start.
            _SystemCancellationTokenSource.Dispose();
            _SystemCancellationTokenSource = null;
            _SystemCompositeTokenSource.Dispose();
            _SystemCompositeTokenSource = null;
        }
        /// <summary>
        /// Pause disposes the pause and composite sources but keeps the persisted counts. A later
        /// EnableTracing therefore starts after the reports already made, continuing the series
        /// where it stopped.
        /// </summary>
        public async Task PauseSystemDdvProcessing()
        {
            if (!IsSystemProcessing())
            {
                return;
            }

            TurnOffPerformanceMode();

            try
            {
                // The worker sees the pause source cancelled, skips writing a report and breaks
                // out of its loop.
                _SystemPauseTokenSource.Cancel();
                await _SystemTask;
            }
            catch (OperationCanceledException)
            {
                _Log.Info("System analysis is paused");
            }
            finally
            {
                _SystemTask.Dispose();
                _SystemTask = null;
            }
            _SystemPauseTokenSource.Dispose();
            _SystemPauseTokenSource = null;
            _SystemCompositeTokenSource.Dispose();
            _SystemCompositeTokenSource = null;
        }

        /// <summary>
        /// Get the workload report
        /// </summary>
        /// <returns>A xml file path</returns>
        [ExcludeFromCodeCoverage]
        public string GetWorkloadReport()
        {
            // Local function, to process disk usage data
            double ProcessDiskReadWriteData(double data) => data > 100 ? 100 : data;

            // Local function, to process memory usage data
            double ProcessMemoryDataFunction(ulong data)
            {
                // Total memory in MB, computed from bytes by dividing by 1024 twice to match the
                // MB unit of the record; for example, 17,179,869,184 bytes gives 16384.
                ulong totalMemory = new ComputerInfo().TotalPhysicalMemory / 1024 / 1024;
                // This holds total minus available, which is memory in use: with 16384 MB total
                // and 4096 available, the result is 12288.
                double availableMemory = totalMemory - data;
                // Percentage in use: 100 × 12288 / 16384 = 75.
                return 100 * availableMemory / totalMemory;
            }

            // A report already on disk is returned without reading any data; only
            // DeleteWorkloadReport clears it.
            if (File.Exists(_WorkloadReportPath))
            {
                return _WorkloadReportPath;
            }

            // These accumulators are filled from two sources: top-process samples from
            // GetPerformanceData and the periodic records below. Every series is keyed by minutes
            // since the workload start.
            CpuWorkload cpuWorkload = new CpuWorkload();
            DiskWorkload diskWorkload = new DiskWorkload();
            MemoryWorkload memoryWorkload = new MemoryWorkload();
            GpuWorkload gpuWorkload = new GpuWorkload();

            // This is called outside the try, so an exception from the native sample reader or
            // from time parsing leaves this method.
            GetPerformanceData(ref cpuWorkload, ref diskWorkload, ref memoryWorkload, ref gpuWorkload);
            // Of these outputs, only logicalProcessorCount is used below, as the number of
            // per-processor readings to average for each perf record.
            GetAllProcessorInformation(out string cpuName, out int socketCount, out int coreCount, out bool hyperThreadingEnabled, out uint l1CacheSize, out uint l2CacheSize, out uint l3CacheSize, out int logicalProcessorCount);
            // This is the window the workload worker wrote; records outside it are skipped.
            DateTime startTime = (DateTime)Settings.WorkloadAnalysis.StartTime.Value;
            DateTime endTime = (DateTime)Settings.WorkloadAnalysis.EndTime.Value;

            try
            {
                // Get the periodic data
                bool continuePeriodicRead = true;
                // A null periodic instance skips the scan, and the report is built only from what
                // GetPerformanceData collected.
                var periodic = _DdvComWrapper.GetPeriodicInstance();
                if (periodic != null)
                {
                    // Records are read like a cursor: the first record here, then GetNextRecord at
                    // the end of each pass.
                    periodic.GetFirstRecord(out var periodicType, out long periodicTime);
                    // Each pass converts the record's file time with FromFileTime, which gives
                    // local time, so it compares correctly with the local start and end from
                    // settings.
                    while (continuePeriodicRead)
                    {
                        // convert periodic time to datetime.
                        var pt = DateTime.FromFileTime(periodicTime);

                        // In the range of start and end 
                        if (pt >= startTime && pt <= endTime)
                        {
                            // Calculate the minutes from start to periodic time.
                            double diffSeconds = (pt - startTime).TotalSeconds;

                            // Every series uses minutes since start as its key; for example, a
                            // record 90 seconds after start goes under 1.5. When two records share
                            // a key, only the first is kept. Each case has its own try, so one bad
                            // record does not stop the scan.
                            switch (periodicType)
                            {
                                case Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_CPU_DATA:
                                    try
                                    {
                                        // Only utilization is kept from the CPU record; the other
                                        // outputs are read and ignored.
                                        periodic.GetCpuData(out int uSocketIndex, out int uLogicalProcessorIndex, out int sTjMax, out int sTemperature, out int uUtilization, out int uFrequency);
                                        double index = diffSeconds / 60;
                                        if (!cpuWorkload.Utilizations.ContainsKey(index))
                                        {
                                            cpuWorkload.Utilizations.Add(index, uUtilization);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        _Log.Error($"{nameof(GetWorkloadReport)}: Periodic Record Type: {Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_CPU_DATA}", e);
                                    }
                                    break;
                                case Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_THERMISTOR_TEMPERATURE:
                                    try
                                    {
                                        periodic.GetThermTemperature(out int sensorIndex, out int sensorReading);
                                        double index = diffSeconds / 60;
                                        // Only sensor index 0 is charted; readings from other
                                        // sensors are ignored.
                                        if (sensorIndex == 0 && !cpuWorkload.Temperatures.ContainsKey(index))
                                        {
                                            cpuWorkload.Temperatures.Add(index, sensorReading);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        _Log.Error($"{nameof(GetWorkloadReport)}: Periodic Record Type: {Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_THERMISTOR_TEMPERATURE}", e);
                                    }
                                    break;
                                case Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_INTEL_PERF_DATA:
                                    try
                                    {
                                        List<float> values = new List<float>();
                                        // One reading is taken per logical processor; each value2
                                        // is scaled by 100, and the mean over all processors is
                                        // stored. DefaultIfEmpty makes the mean 0 when no readings
                                        // were added.
                                        for (uint i = 0; i < logicalProcessorCount; ++i)
                                        {
                                            periodic.GetIntelPerfData(i, out var value1, out var value2);
                                            values.Add(value2 * 100);
                                        }
                                        double index = diffSeconds / 60;
                                        if (!cpuWorkload.Turbos.ContainsKey(index))
                                        {
                                            cpuWorkload.Turbos.Add(index, values.DefaultIfEmpty().Average());
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        _Log.Error($"{nameof(GetWorkloadReport)}: Periodic Record Type: {Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_INTEL_PERF_DATA}", e);
                                    }
                                    break;
                                case Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_DISK_DATA:
                                    try
                                    {
                                        // Read and write usage are each capped at 100 before
                                        // storing. The other disk fields are ignored, and records
                                        // from every disk index share one series.
                                        periodic.GetDiskData(out int diskIndex, out ulong freeBytes, out ulong totalBytes, out int readUsage, out int writeUsage, out int utilization);
                                        double index = diffSeconds / 60;
                                        if (!diskWorkload.Reads.ContainsKey(index))
                                        {
                                            diskWorkload.Reads.Add(index, ProcessDiskReadWriteData(readUsage));
                                        }
                                        if (!diskWorkload.Writes.ContainsKey(index))
                                        {
                                            diskWorkload.Writes.Add(index, ProcessDiskReadWriteData(writeUsage));
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        _Log.Error($"{nameof(GetWorkloadReport)}: Periodic Record Type: {Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_DISK_DATA}", e);
                                    }
                                    break;
                                case Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_DISK_TEMPERATURE:
                                    try
                                    {
                                        // Temperatures from any disk index go into the same
                                        // series, with the first reading per minute kept.
                                        periodic.GetDiskTemperature(out int diskIndex, out int temperature);
                                        double index = diffSeconds / 60;
                                        if (!diskWorkload.Temperatures.ContainsKey(index))
                                        {
                                            diskWorkload.Temperatures.Add(index, temperature);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        _Log.Error($"{nameof(GetWorkloadReport)}: Periodic Record Type: {Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_DISK_TEMPERATURE}", e);
                                    }
                                    break;
                                case Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_MEMORY_DATA:
                                    try
                                    {
                                        // Utilization is derived from availableMB through
                                        // ProcessMemoryDataFunction, and page reads are capped at
                                        // 120 before storing.
                                        periodic.GetMemoryData(out ulong pageReads, out ulong availableMB, out ulong totalMB);
                                        double index = diffSeconds / 60;
                                        if (!memoryWorkload.Utilizations.ContainsKey(index))
                                        {
                                            memoryWorkload.Utilizations.Add(index, ProcessMemoryDataFunction(availableMB));
                                        }
                                        if (!memoryWorkload.PagePerSeconds.ContainsKey(index))
                                        {
                                            memoryWorkload.PagePerSeconds.Add(index, pageReads > 120 ? 120 : pageReads);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        _Log.Error($"{nameof(GetWorkloadReport)}: Periodic Record Type: {Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_MEMORY_DATA}", e);
                                    }
                                    break;
                                case Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_GRAPHICS_PERF_DATA:
                                    // gpuIndex is declared outside the try so that the catch can
                                    // tell whether the very first adapter query failed.
                                    uint gpuIndex = 0;
                                    List<double> gpuUtilization = new List<double>();
                                    List<double> gpuMemoryUtilization = new List<double>();
                                    List<double> gpuTemperature = new List<double>();
                                    List<double> gpuFanSpeed = new List<double>();
                                    try
                                    {
                                        // Adapters are queried until the call throws or 64 have
                                        // been read. A throw after index 0 is how the end of the
                                        // adapter list is reached, so only a throw at index 0 is
                                        // logged.
                                        for (; gpuIndex < 64; ++gpuIndex)
                                        {
                                            periodic.GetGraphicsPerfData(gpuIndex, out var graphicsIndex, out var engineUtilization, out var memUtilization, out var memoryMB, out var processorName, out var fanSpeedRPM, out var tempC);
                                            // uint.MaxValue marks a missing reading, which is left
                                            // out of the average rather than counted.
                                            if (engineUtilization != uint.MaxValue)
                                            {
                                                gpuUtilization.Add(engineUtilization);
                                            }
                                            if (memUtilization != uint.MaxValue)
                                            {
                                                gpuMemoryUtilization.Add(memUtilization);
                                            }
                                            if (tempC != uint.MaxValue)
                                            {
                                                gpuTemperature.Add(tempC);
                                            }
                                            if (fanSpeedRPM != uint.MaxValue)
                                            {
                                                gpuFanSpeed.Add(fanSpeedRPM);
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        if (gpuIndex == 0)
                                        {
                                            _Log.Error($"{nameof(GetWorkloadReport)}: Periodic Record Type: {Torritix.DataVault.CollectorAPI.PERIODIC_RECORD_TYPE.PERIODIC_RECORD_GRAPHICS_PERF_DATA}", e);
                                        }
                                    }
                                    finally
                                    {
                                        // This runs whether or not the adapter loop ended by
                                        // throwing, and averages across adapters: two adapters at
                                        // 40 and 60 percent give 50. With no readings,
                                        // DefaultIfEmpty yields 0.
                                        double index = diffSeconds / 60;
                                        if (!gpuWorkload.Utilizations.ContainsKey(index))
                                        {
                                            gpuWorkload.Utilizations.Add(index, gpuUtilization.DefaultIfEmpty().Average());
                                        }

                                        if (!gpuWorkload.Memories.ContainsKey(index))
                                        {
                                            gpuWorkload.Memories.Add(index, gpuMemoryUtilization.DefaultIfEmpty().Average());
                                        }

                                        if (!gpuWorkload.Temperatures.ContainsKey(index))
                                        {
                                            gpuWorkload.Temperatures.Add(index, gpuTemperature.DefaultIfEmpty().Average());
                                        }

                                        if (!gpuWorkload.FanSpeeds.ContainsKey(index))
                                        {
                                            gpuWorkload.FanSpeeds.Add(index, gpuFanSpeed.DefaultIfEmpty().Average());
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }

                        // The cursor signals its end by throwing, so any exception from
                        // GetNextRecord ends the scan. The record just read has already been
                        // handled above.
                        try
                        {
                            periodic.GetNextRecord(out periodicType, out periodicTime);
                        }
                        catch
                        {
                            _Log.Info($"{nameof(GetWorkloadReport)}: No more periodic data");
                            continuePeriodicRead = false;
                        }
                    }
                }
                if (periodic != null)
                {
                    // Releases the runtime-callable wrapper, so the underlying object is freed
                    // without waiting for garbage collection.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(periodic);
                }
            }
            catch (Exception e)
            {
                // A failure here is logged, and the report is still generated from the data
                // collected so far.
                _Log.Error($"{nameof(GetWorkloadReport)}: Unexpected error", e);
            }

            // An empty string tells the caller that no report exists; on success, the fixed path
            // is returned.
            if (!GenerateWorkloadReport(cpuWorkload, diskWorkload, memoryWorkload, gpuWorkload))
            {
                return string.Empty;
            }

            return _WorkloadReportPath;
        }

        /// <summary>
        /// Delete workload report
        /// </summary>
        public void DeleteWorkloadReport()
        {
            // Removing the file makes the next GetWorkloadReport rebuild the report from current
            // data.
            if (File.Exists(_WorkloadReportPath))
            {
                File.Delete(_WorkloadReportPath);
            }
        }

        /// <summary>
        /// Get system reports
        /// </summary>
        /// <returns>A list of SystemReport</returns>
        public List<SystemReport> GetSystemReports() => GeneratedSystemReports;

        /// <summary>
        /// Delete system reports
        /// </summary>
        public void DeleteSystemReports()
        {
            // Only files directly in the folder are deleted, and the settings list of reports is
            // not touched. An error stops the deletion part way and is only logged.
            if (Directory.Exists(_SystemDataFolder))
            {
                try
                {
                    Array.ForEach(Directory.GetFiles(_SystemDataFolder), File.Delete);
                }
                catch
                {
                    _Log.Warn("Failed to get system reports, skip deleting old system reports.");
                }
            }
        }

        #endregion
        #region Private Functions

        /// <summary>
        /// Generate a workload report
        /// </summary>
        /// <param name="cpuWorkload">The cpu workload</param>
        /// <param name="diskWorkload">The disk workload</param>
        /// <param name="memoryWorkload">The memory workload</param>
        /// <param name="gpuWorkload">The gpu workload</param>
        /// <returns>True if the report is generated</returns>
        [ExcludeFromCodeCoverage]
        private bool GenerateWorkloadReport(CpuWorkload cpuWorkload, DiskWorkload diskWorkload, MemoryWorkload memoryWorkload, GpuWorkload gpuWorkload)
        {
            // The four workloads are added in a fixed order: CPU, memory, GPU, disk. For every Max
            // and Average, DefaultIfEmpty makes an empty series count as 0 instead of throwing.
            WorkloadAnalysis analysis = new WorkloadAnalysis();

            // CPU
            Workload workload = new Workload
            {
                Type = WorkloadType.Cpu,
                MaxUtilization = cpuWorkload.Utilizations.Values.DefaultIfEmpty().Max(),
                AvgUtilization = cpuWorkload.Utilizations.Values.DefaultIfEmpty().Average()
            };
            // The utilization series is paired with the top process names for each sample time.
            workload.AddSeries(SeriesType.Utilization, cpuWorkload.Utilizations, PerformanceUtilizationToProcessNames(cpuWorkload.PerformanceUtilizations));
            workload.AddSeries(SeriesType.Temperature, cpuWorkload.Temperatures);
            workload.AddSeries(SeriesType.Turbo, cpuWorkload.Turbos);
            analysis.Workloads.Add(workload);

            // Memory
            workload = new Workload
            {
                Type = WorkloadType.Memory,
                MaxUtilization = memoryWorkload.Utilizations.Values.DefaultIfEmpty().Max(),
                AvgUtilization = memoryWorkload.Utilizations.Values.DefaultIfEmpty().Average()
            };
            workload.AddSeries(SeriesType.Utilization, memoryWorkload.Utilizations, PerformanceUtilizationToProcessNames(memoryWorkload.PerformanceUtilizations));
            workload.AddSeries(SeriesType.PagePerSecond, memoryWorkload.PagePerSeconds);
            analysis.Workloads.Add(workload);

            // GPU
            workload = new Workload
            {
                Type = WorkloadType.Gpu,
                MaxUtilization = Math.Max(gpuWorkload.Utilizations.Values.DefaultIfEmpty().Max(), gpuWorkload.Memories.Values.DefaultIfEmpty().Max()),
                AvgUtilization = (gpuWorkload.Utilizations.Values.DefaultIfEmpty().Average() + gpuWorkload.Memories.Values.DefaultIfEmpty().Average()) / 2
            };
            // GPU headline values combine engine and memory figures: the max of both maxima, and
            // the mean of the two averages. For example, averages of 30 and 50 give 40.
            workload.AddSeries(SeriesType.Utilization, gpuWorkload.Utilizations, PerformanceUtilizationToProcessNames(gpuWorkload.PerformanceUtilizations));
            workload.AddSeries(SeriesType.GpuMemory, gpuWorkload.Memories, PerformanceUtilizationToProcessNames(gpuWorkload.PerformanceMemoryUtilizations));
            workload.AddSeries(SeriesType.Temperature, gpuWorkload.Temperatures);
            workload.AddSeries(SeriesType.FanSpeed, gpuWorkload.FanSpeeds);
            analysis.Workloads.Add(workload);

            // Disk
            workload = new Workload
            {
                Type = WorkloadType.Disk,
                MaxUtilization = Math.Max(diskWorkload.Reads.Values.DefaultIfEmpty().Max(), diskWorkload.Writes.Values.DefaultIfEmpty().Max()),
                AvgUtilization = (diskWorkload.Reads.Values.DefaultIfEmpty().Average() + diskWorkload.Writes.Values.DefaultIfEmpty().Average()) / 2
            };
            // Disk uses reads and writes in the same way that GPU uses engine and memory.
            workload.AddSeries(SeriesType.Read, diskWorkload.Reads, PerformanceUtilizationToProcessNames(diskWorkload.PerformanceReadUtilizations));
            workload.AddSeries(SeriesType.Write, diskWorkload.Writes, PerformanceUtilizationToProcessNames(diskWorkload.PerformanceWriteUtilizations));
            workload.AddSeries(SeriesType.Temperature, diskWorkload.Temperatures);
            analysis.Workloads.Add(workload);

            // CreateDirectory does nothing if the folder already exists, so the serializer always
            // has a target folder.
            Directory.CreateDirectory(_WorkloadDataFolder);
            // The result of Serialize is the success flag that GetWorkloadReport checks.
            return analysis.Serialize(_WorkloadReportPath);
        }

        /// <summary>
        /// Maps each sample time to its process names, dropping excluded names case-insensitively.
        /// A time whose processes are all excluded keeps an empty array, and the sorted key order
        /// is preserved.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private SortedDictionary<double, string[]> PerformanceUtilizationToProcessNames(SortedDictionary<double, PerformanceCounter[]> performanceUtilizations)
        {
            // convert performance utilization to a list of process name
            return new SortedDictionary<double, string[]>(performanceUtilizations
                .Select(kvp => new KeyValuePair<double, string[]>(kvp.Key, kvp.Value
                    .Select(p => p.ProcessName)
                    .Where(processName => !_ExcludedProcesses.Contains(processName, StringComparer.OrdinalIgnoreCase))
                    .ToArray()))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value));
        }

        /// <summary>
        /// Get the performance data from DDV
        /// </summary>
        /// <param name="cpuWorkload">The cpu workload</param>
        /// <param name="diskWorkload">The disk workload</param>
        /// <param name="memoryWorkload">The memory workload</param>
        /// <param name="gpuWorkload">The gpu workload</param>
        [ExcludeFromCodeCoverage]
        private void GetPerformanceData(ref CpuWorkload cpuWorkload, ref DiskWorkload diskWorkload, ref MemoryWorkload memoryWorkload, ref GpuWorkload gpuWorkload)
        {
            // Zero means success. A non-zero result means no report could be opened; nothing is
            // added, and ReleaseTopPerformanceReport is not called.
            if (_PerfCounter.OpenTopPerformanceReport(out uint nSampleNumber, out string strStartTime, out string strVersion) != 0)
            {
                return;
            }

            // nSampleNumber is the sample count reported by the open call. The loop also stops
            // early at the first sample that cannot be read.
            for (uint i = 0; i < nSampleNumber; ++i)
            {
                // New arrays are created for every sample, each sized TOP_PROCESS_NUMBER, because
                // the native call fills them by ref.
                ProcessInfo[] topCpuArray = new ProcessInfo[TOP_PROCESS_NUMBER];
                ProcessInfo[] topMemArray = new ProcessInfo[TOP_PROCESS_NUMBER];
                ProcessInfo[] topGpuArray = new ProcessInfo[TOP_PROCESS_NUMBER];
                ProcessInfo[] topGpuMemArray = new ProcessInfo[TOP_PROCESS_NUMBER];
                ProcessInfo[] topReadArray = new ProcessInfo[TOP_PROCESS_NUMBER];
                ProcessInfo[] topWriteArray = new ProcessInfo[TOP_PROCESS_NUMBER];

                // Zero means success; the six size outputs give how many slots in each array are
                // filled.
                if (_PerfCounter.GetTopPerformanceData(i,
                                                      ref topCpuArray,
                                                      out uint cpuArrSize,
                                                      ref topMemArray,
                                                      out uint memArrSize,
                                                      ref topGpuArray,
                                                      out uint gpuArrSize,
                                                      ref topGpuMemArray,
                                                      out uint gpuMemArrSize,
                                                      ref topReadArray,
                                                      out uint readArrSize,
                                                      ref topWriteArray,
                                                      out uint writeArrSize,
                                                      out string strSampleStartTime) != 0)
                {
                    // no more samples?
                    break;
                }

                // get the start time from settings
                DateTime startTime = (DateTime)Settings.WorkloadAnalysis.StartTime.Value;
                // The window is read again from settings for every sample.
                DateTime endTime = (DateTime)Settings.WorkloadAnalysis.EndTime.Value;
                // Sample times must be exactly "yyyy-MM-dd HH:mm:ss"; any other text throws
                // FormatException, which is not caught here.
                DateTime sampleStart = DateTime.ParseExact(strSampleStartTime, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                // Samples outside the workload window are skipped but still consume a loop index.
                if (sampleStart < startTime || sampleStart > endTime)
                {
                    continue;
                }
                // Uses the same minutes-since-start key as the periodic series, so process names
                // line up with chart points: a sample 2 minutes 30 seconds after start gets 2.5.
                double timeIndex = (sampleStart - startTime).TotalSeconds / 60;

                // cpu data
                PerformanceCounter[] tmpArray = ToDoPerformanceCounters(topCpuArray, (int)cpuArrSize);
                if (tmpArray != null && tmpArray.Length > 0)
                {
                    if (!cpuWorkload.PerformanceUtilizations.ContainsKey(timeIndex))
                    {
                        cpuWorkload.PerformanceUtilizations.Add(timeIndex, tmpArray);
                    }
                }

                // memory data
                tmpArray = ToDoPerformanceCounters(topMemArray, (int)memArrSize);
                if (tmpArray != null && tmpArray.Length > 0)
                {
                    if (!memoryWorkload.PerformanceUtilizations.ContainsKey(timeIndex))
                    {
                        memoryWorkload.PerformanceUtilizations.Add(timeIndex, tmpArray);
                    }
                }

                // gpu data
                tmpArray = ToDoPerformanceCounters(topGpuArray, (int)gpuArrSize);
                if (tmpArray != null && tmpArray.Length > 0)
                {
                    if (!gpuWorkload.PerformanceUtilizations.ContainsKey(timeIndex))
                    {
                        gpuWorkload.PerformanceUtilizations.Add(timeIndex, tmpArray);
                    }
                }

                // gpu memory data
                tmpArray = ToDoPerformanceCounters(topGpuMemArray, (int)gpuMemArrSize);
                if (tmpArray != null && tmpArray.Length > 0)
                {
                    if (!gpuWorkload.PerformanceMemoryUtilizations.ContainsKey(timeIndex))
                    {
                        gpuWorkload.PerformanceMemoryUtilizations.Add(timeIndex, tmpArray);
                    }
                }

                // read data
                tmpArray = ToDoPerformanceCounters(topReadArray, (int)readArrSize);
                if (tmpArray != null && tmpArray.Length > 0)
                {
                    if (!diskWorkload.PerformanceReadUtilizations.ContainsKey(timeIndex))
                    {
                        diskWorkload.PerformanceReadUtilizations.Add(timeIndex, tmpArray);
                    }
                }

                // write data
                tmpArray = ToDoPerformanceCounters(topWriteArray, (int)writeArrSize);
                if (tmpArray != null && tmpArray.Length > 0)
                {
                    if (!diskWorkload.PerformanceWriteUtilizations.ContainsKey(timeIndex))
                    {
                        diskWorkload.PerformanceWriteUtilizations.Add(timeIndex, tmpArray);
                    }
                }
            }

            // Reached after the loop ends, including after an early break.
            _PerfCounter.ReleaseTopPerformanceReport();
        }

        /// <summary>
        /// Get cpu, cache and processer information
        /// </summary>
        public void GetAllProcessorInformation(
            out string name,
            out int socketCount,
            out int coreCount,
            out bool hyperThreadingEnabled,
            out uint l1CacheSize,
            out uint l2CacheSize,
            out uint l3CacheSize,
            out int logicalProcessorCount)
        {
            // Both helpers catch their own WMI errors, so a failure leaves default values rather
            // than throwing.
            GetProcessorInformation(out name, out socketCount, out coreCount, out hyperThreadingEnabled, out logicalProcessorCount);
            GetCacheInformation(out l1CacheSize, out l2CacheSize, out l3CacheSize);
        }

        /// <summary>
        /// Get the system name, service tag, processor, memory, graphics, display, disk and network adapter information
        /// </summary>
        public void GetSystemInformation(
            out string systemName,
            out string serviceTag,
            out string processor,
            out string memory,
            out string graphics,
            out string display,
            out string disk,
            out string network)
        {
            // Each helper logs and returns an empty string on error, so one failed query does not
            // stop the others.
            systemName = GetSystemName();
            serviceTag = GetServiceTag();
            processor = GetProcessorName();
            memory = GetMemoryInformation();
            graphics = GetGraphicsInformation();
            display = GetDisplayName();
            disk = GetDiskInformation();
            network = GetNetworkAdapterName();

        }

        public bool IsInstalled()
        {
            try
            {
                // The query matches three exact service names. The result is true only when
                // exactly three services come back, so a partial installation counts as not
                // installed; any query error gives false.
                return new ManagementObjectSearcher("Select * From Win32_Service Where (Name = 'DDVDataCollector' or Name = 'DDVRulesProcessor' or Name = 'DDVCollectorSvcApi')").Get().Count == 3;
            }
            catch (Exception ex)
            {
                _Log.Error("IsInstalled: Failed to get is installed", ex);
                return false;
            }
        }

        [ExcludeFromCodeCoverage]
        public bool IsInitialized()
        {
            // Builds the full name of the data vault key. If any key in the chain is missing,
            // registryPath stays null, and the value lookup below is made with only the value
            // name.
            string registryPath = Registry.LocalMachine.OpenSubKey("Software", false)
                ?.OpenSubKey("Torritix Inc.")
                ?.OpenSubKey("TorritixDataVault")?.Name;

            // Unless the flag converts to true, the service counts as not initialized, and the
            // process checks are skipped.
            if (Convert.ToBoolean(Torritix.Obviria.FrameworkCore.Storage.Registry.GetValue($@"{registryPath}\SummaryCreatedAtStart", false)) == false)
            {
                return false;
            }

            // Each call returns DateTime.MinValue when no process of that name is running.
            DateTime startTimeSvcApi = GetProcessStartTime("DDVCollectorSvcApi");
            DateTime startTimeCollector = GetProcessStartTime("DDVDataCollector");
            DateTime startTimeRulesProcessor = GetProcessStartTime("DDVRulesProcessor");

            // Check if service initialized by checking time not default 
            bool timeHasInitialized = startTimeSvcApi != DateTime.MinValue
                && startTimeCollector != DateTime.MinValue
                && startTimeRulesProcessor != DateTime.MinValue;

            // Check if service initialized by checking the start time is more than 5 minutes ago.
            TimeSpan intialRecordingTime = new TimeSpan(0, 5, 0);
            // This check alone would pass for a missing process, because now minus MinValue is far
            // above five minutes; that is why timeHasInitialized is also required. For example,
            // processes started 3 minutes ago give false, and 6 minutes ago give true.
            bool timeHasPassed = DateTime.Now - startTimeSvcApi > intialRecordingTime
                && DateTime.Now - startTimeCollector > intialRecordingTime
                && DateTime.Now - startTimeRulesProcessor > intialRecordingTime;

            return timeHasInitialized && timeHasPassed;
        }

        private string GetSystemName()
        {
            string modelName = "";
            try
            {
                // When several rows come back, the last row's model wins. A null property throws,
                // which is logged, and the value set so far is returned.
                foreach (ManagementObject wmi_Win32_ComputerSystem in new ManagementObjectSearcher("Select * From Win32_ComputerSystem").Get())
                {
                    modelName = wmi_Win32_ComputerSystem["Model"].ToString();
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetSystemName: Failed to get system name", ex);
            }
            return modelName;
        }

        private string GetServiceTag()
        {
            string serviceTag = "";
            try
            {
                // Follows the same last-row-wins and log-on-error pattern as GetSystemName.
                foreach (ManagementObject wmi_Win32_BIOS in new ManagementObjectSearcher("Select * From Win32_BIOS").Get())
                {
                    serviceTag = wmi_Win32_BIOS["SerialNumber"].ToString();
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetServiceTag: Failed to get service tag", ex);
            }
            return serviceTag;
        }

        private string GetProcessorName()
        {
            string processorName = "";
            try
            {
                // On systems with several processor rows, the name from the last row is returned.
                foreach (ManagementObject wmi_Win32_Processor in new ManagementObjectSearcher("Select * From Win32_Processor").Get())
                {
                    processorName = wmi_Win32_Processor["Name"].ToString();
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetProcessorName: Failed to get processor name", ex);
            }
            return processorName;
        }

        private string GetMemoryInformation()
        {
            // These tables map WMI numeric codes to labels by position: the code is the array
            // index.
            string[] memoryFormFactor = new string[] { "Unknown Form", "Other Form", "SIP", "DIP", "ZIP", "SOJ", "Proprietary", "SIMM", "DIMM", "TSOP", "PGA", "RIMM", "SODIMM", "SRIMM", "SMD", "SSMP", "QFP", "TQFP", "SOIC", "LCC", "PLCC", "BGA", "FPBGA", "LGA" };
            string[] memoryType = new string[] { "Unknown Type", "Other Type", "DRAM", "Synchronous DRAM", "Cache DRAM", "EDO", "EDRAM", "VRAM", "SRAM", "RAM", "ROM", "Flash", "EEPROM", "FEPROM", "EPROM", "CDRAM", "3DRAM", "SDRAM", "SGRAM", "RDRAM", "DDR", "DDR2", "DDR2 FB-DIMM" };
            StringBuilder infoBuilder = new StringBuilder();
            try
            {
                foreach (ManagementObject wmi_Win32_ComputerSystem in new ManagementObjectSearcher("Select * From Win32_ComputerSystem").Get())
                {
                    // Converts bytes to MB: 17,179,869,184 bytes appears as "16384 MB".
                    ulong capacity = (ulong)wmi_Win32_ComputerSystem["TotalPhysicalMemory"];
                    infoBuilder.AppendFormat("{0} MB", capacity / 1024 / 1024);
                }

                // A pair of bracketed labels is appended for each memory module, after the total.
                foreach (ManagementObject wmi_Win32_PhysicalMemory in new ManagementObjectSearcher("Select * From Win32_PhysicalMemory").Get())
                {
                    ushort formFactor = (ushort)wmi_Win32_PhysicalMemory["FormFactor"];
                    // Codes 0 and 1 and any code beyond the table are skipped, so only entries
                    // from index 2 onward are ever appended.
                    if (1 < formFactor && formFactor < memoryFormFactor.Length)
                    {
                        infoBuilder.AppendFormat(" [{0}]", memoryFormFactor[formFactor]);
                    }
                    ushort type = (ushort)wmi_Win32_PhysicalMemory["MemoryType"];
                    if (1 < type && type < memoryType.Length)
                    {
                        infoBuilder.AppendFormat(" [{0}]", memoryType[type]);
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetMemoryInformation: Failed to get memory information", ex);
            }
            return infoBuilder.ToString();
        }

        private string GetGraphicsInformation()
        {
            string graphicsName = "";
            try
            {
                // Picks the last adapter whose name lacks "intel" in any case. If every name
                // contains it, the last adapter overall is returned.
                string nonIntelGraphics = null;
                foreach (ManagementObject wmi_Win32_VideoController in new ManagementObjectSearcher("Select * From Win32_VideoController").Get())
                {
                    graphicsName = wmi_Win32_VideoController["Name"].ToString();
                    if (-1 == graphicsName.IndexOf("intel", StringComparison.OrdinalIgnoreCase))
                    {
                        nonIntelGraphics = graphicsName;
                    }
                }
                if (!string.IsNullOrEmpty(nonIntelGraphics))
                {
                    graphicsName = nonIntelGraphics;
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetGraphicsInformation: Failed to get graphics information", ex);
            }
            return graphicsName;
        }

        private string GetDisplayName()
        {
            string instanceName = "";
            try
            {
                // Queries the ROOT\WMI namespace; as elsewhere, the last row wins.
                foreach (ManagementObject wmi_WmiMonitorId in new ManagementObjectSearcher(@"ROOT\WMI", "Select * From WmiMonitorId").Get())
                {
                    instanceName = wmi_WmiMonitorId["InstanceName"].ToString();
                }
                // Returns the part between the first and second backslash: an instance name
                // "A\B\C" gives "B". With no backslash the result is empty. With only one
                // backslash, Substring receives a negative length and throws, which is logged and
                // also yields "".
                int index = instanceName.IndexOf('\\');
                if (-1 == index)
                {
                    return "";
                }
                else
                {
                    return instanceName.Substring(index + 1, instanceName.IndexOf('\\', index + 1) - index - 1);
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetDisplayName: Failed to get display name", ex);
            }
            return "";
        }

        private string GetDiskInformation()
        {
            StringBuilder infoBuilder = new StringBuilder();
            try
            {
                foreach (ManagementObject wmi_Win32_DiskDrive in new ManagementObjectSearcher("Select * From Win32_DiskDrive").Get())
                {
                    infoBuilder.Append(wmi_Win32_DiskDrive["Model"]);
                    // Shifting the size in bytes right by 30 gives whole GiB, rounded down:
                    // 512,110,190,592 bytes becomes 476. Each drive appends its model and then its
                    // size, with no separator between drives.
                    infoBuilder.AppendFormat(" [{0}GB]", (ulong)wmi_Win32_DiskDrive["Size"] >> 30);
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetDiskInformation: Failed to get disk information", ex);
            }
            return infoBuilder.ToString();
        }

        private string GetNetworkAdapterName()
        {
            string adapterName = "";
            try
            {
                // Only physical adapters are considered, and the last one listed is returned.
                foreach (ManagementObject wmi_Win32_NetworkAdapter in new ManagementObjectSearcher("Select * From Win32_NetworkAdapter Where PhysicalAdapter=True").Get())
                {
                    adapterName = wmi_Win32_NetworkAdapter["Name"].ToString();
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetNetworkAdapterName: Failed to get network adapter name", ex);
            }
            return adapterName;
        }

        private void GetCacheInformation(out uint l1CacheSize, out uint l2CacheSize, out uint l3CacheSize)
        {
            // Zero remains the result for any level that is not reported, or for all levels when
            // the query fails.
            l1CacheSize = 0;
            l2CacheSize = 0;
            l3CacheSize = 0;
            try
            {
                foreach (ManagementObject wmi_Win32_CacheMemory in new ManagementObjectSearcher("Select * From Win32_CacheMemory").Get())
                {
                    // WMI levels 3, 4 and 5 are stored as L1, L2 and L3; other levels are ignored.
                    // A later row of the same level overwrites an earlier one.
                    switch (ushort.Parse(wmi_Win32_CacheMemory["Level"].ToString()))
                    {
                        case 3:
                            l1CacheSize = uint.Parse(wmi_Win32_CacheMemory["MaxCacheSize"].ToString());
                            break;
                        case 4:
                            l2CacheSize = uint.Parse(wmi_Win32_CacheMemory["MaxCacheSize"].ToString());
                            break;
                        case 5:
                            l3CacheSize = uint.Parse(wmi_Win32_CacheMemory["MaxCacheSize"].ToString());
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                _Log.Error("GetCacheInformation: Failed to get cache information", ex);
            }
        }

        private void GetProcessorInformation(out string name, out int socketCount, out int coreCount, out bool hyperThreadingEnabled, out int logicalProcessorCount)
        {
            name = "";
            // Taken from the runtime rather than from WMI, so it is set even if the query below
            // fails.
            logicalProcessorCount = Environment.ProcessorCount;
            coreCount = 0;
            socketCount = 0;
            hyperThreadingEnabled = false;
            try
            {
                List<string> sockets = new List<string>();
                foreach (ManagementObject wmi_Win32_Processor in new ManagementObjectSearcher("Select * From Win32_Processor").Get())
                {
                    name = wmi_Win32_Processor["Name"].ToString();
                    // Core counts are summed across processor rows, so two sockets of 8 cores each
                    // give 16.
                    coreCount += int.Parse(wmi_Win32_Processor["NumberOfCores"].ToString());
                    string socketDesignation = wmi_Win32_Processor["SocketDesignation"].ToString();
                    // Sockets are counted by distinct SocketDesignation strings, not by rows.
                    if (!sockets.Contains(socketDesignation))
                    {
                        sockets.Add(socketDesignation);
                    }
                }
                socketCount = sockets.Count;
                // Hyper-threading is inferred rather than queried: 16 logical processors over 8
                // cores gives true. If the query fails before this line, the value stays false.
                hyperThreadingEnabled = (logicalProcessorCount > coreCount);
            }
            catch (Exception ex)
            {
                _Log.Error("GetProcessorInformation: Failed to get processor information", ex);
            }
        }

        private static void TurnOnPerformanceMode()
        {
            // Reference counted: only the first consumer calls the service, and later ones just
            // increment. Example: workload on gives 1 (service on), system on gives 2, workload
            // off gives 1 (mode stays on), system off gives 0 (service off).
            lock (_Lock)
            {
                if (_DdvConsumers > 0)
                {
                    ++_DdvConsumers;
                    return;
                }

                _DdvComWrapper.TurnOnPerformanceMode(CLIENT_NAME);
                _DdvConsumers = 1;
            }
        }

        private static void TurnOffPerformanceMode()
        {
            lock (_Lock)
            {
                // An extra off call with no consumers is ignored, so the count never goes
                // negative.
                if (_DdvConsumers == 0)
                {
                    return;
                }

                if (_DdvConsumers > 1)
                {
                    --_DdvConsumers;
                    return;
                }

                // Only the last consumer switches the service mode off.
                _DdvComWrapper.TurnOffPerformanceMode(CLIENT_NAME);
                _DdvConsumers = 0;
            }
        }

        #endregion

        #region Workload Actions

        /// <summary>
        /// Start workload processing
        /// </summary>
        /// <param name="token">A cancellation token source for the processing</param>
        /// <returns>Workload task</returns>
        private Task WorkloadDdvProcessing(CancellationToken token)
        {
            // Duration in hours and the start time are read on the caller's thread before the
            // worker starts; the same start time later fixes the end of the window.
            uint duration = (uint)Settings.WorkloadAnalysis.Duration.Value;
            DateTime startTime = (DateTime)Settings.WorkloadAnalysis.StartTime.Value;

            // Turned on synchronously, so the consumer count has already been raised when
            // EnableTracing returns.
            TurnOnPerformanceMode();

            // Passing the token to Task.Run lets a cancellation that happens before the start mark
            // the task as cancelled without running the action.
            return Task.Run(() => WorkloadDdvProcessingAction(duration, startTime, token), token);
        }

        /// <summary>
        /// Collect workload performance counters
        /// </summary>
        /// <param name="duration">The duration in hours of the analysis</param>
        /// <param name="startTime">The beginning time for analyzing workload</param>
        /// <param name="token">A cancellation token for the report generation</param>
        private void WorkloadDdvProcessingAction(uint duration, DateTime startTime, CancellationToken token)
        {
            // Clears any completion toast from an earlier run so that it does not stay visible
            // during this one.
            WithdrawReportCompleteToast(AnalysisWorkloadCompleteToastFriendlyName);

            // The window is whole hours only: a duration of 4 gives a four-hour window.
            TimeSpan reportDuration = new TimeSpan((int)duration, 0, 0);

            // 1. Start collecting performance counter
            _PerfCounter.StartCollectPerformanceCounter(duration * 3600);

            // 2. Waiting for report duration or cancellation
            while (!token.IsCancellationRequested && DateTime.Now < startTime + reportDuration)
            {
                // Waits up to one minute, or until cancellation signals the handle. A start at
                // 10:00 with a 4-hour duration keeps looping until 14:00. Because the end is
                // computed from the stored start, a run whose window has already passed exits at
                // once.
                token.WaitHandle.WaitOne(60_000);
            }

            // Set EndTime to the earlier of StartTime + ReportDuration and the current time
            Settings.WorkloadAnalysis.EndTime.Value = new DateTime(Math.Min((startTime + reportDuration).Ticks, DateTime.Now.Ticks), DateTimeKind.Local);

            // 3. Send toast and telemetry
            WithdrawReportCompleteToast("AnalysisWorkloadProgressing");
            // The completion toast is posted on both completed and cancelled runs, after the
            // progress toast is withdrawn.
            SendReportCompleteToast(AnalysisWorkloadCompleteToastFriendlyName, "Toast_AnalysisWorkloadComplete_Title", "Toast_AnalysisWorkloadComplete_Button", GenericToastAction.ViewAnalyticsSummary);
            // Telemetry records the type, the configured duration, a count of 1, and whether the
            // token was cancelled; a null router or telemetry service skips it.
            Plugin<Analytics>.Instance.CommandRouter?.Get<ITelemetry>()?.Send(new TelemetryReportGeneratedEvent(nameof(ReportType.Workload), duration, 1, token.IsCancellationRequested ? "Cancelled" : "Completed"));

            // If token is not cancelled, turn off performance mode.
            if (!token.IsCancellationRequested)
            {
                // On a natural end, the worker releases collection and performance mode itself; on
                // cancellation, StopWorkloadDdvProcessing releases both.
                _Log.Info($"Workload analysis is completed with a duration of {((DateTime)Settings.WorkloadAnalysis.EndTime.Value - (DateTime)Settings.WorkloadAnalysis.StartTime.Value).TotalHours:F2} hours");
                _PerfCounter.StopCollectPerformanceCounter();
                TurnOffPerformanceMode();
            }
            else
            {
                _Log.Info($"Workload analysis is cancelled with a duration of {((DateTime)Settings.WorkloadAnalysis.EndTime.Value - (DateTime)Settings.WorkloadAnalysis.StartTime.Value).TotalHours:F2} hours");
            }

            // Turns a cancelled run into an OperationCanceledException, so the task ends cancelled
            // and the stop method's catch handles it.
            token.ThrowIfCancellationRequested();
        }
        #endregion

        #region System Actions

        /// <summary>
        /// Start system report processing
        /// </summary>
        /// <param name="token">A cancellation token source for the processing</param>
        /// <returns>System report task</returns>
        private Task SystemDdvProcessing(CancellationToken token)
        {
            // Turn on performance mode
            TurnOnPerformanceMode();

            // Performance mode is raised before the worker is queued, as in WorkloadDdvProcessing.
            return Task.Run(() => SystemDdvProcessingAction(token), token);
        }

        /// <summary>
        /// Periodically generates a system report
        /// </summary>
        /// <param name="token">A cancellation token for the report generation</param>
        private void SystemDdvProcessingAction(CancellationToken token)
        {
            // Reports
            uint reportCount = (uint)Settings.SystemAnalysis.ReportCount.Value;
            // The number of reports already made in an earlier, paused part of this series.
            ConfigValue<uint> generatedCount = Settings.SystemAnalysis.GeneratedReportCount.Value;
            // Reports still to make: with 7 configured and 2 already made, 5 remain.
            uint pendingReportCount = reportCount - (uint)generatedCount;

            // Duration
            uint frequency = (uint)Settings.SystemAnalysis.ReportFrequency.Value;
            // The window resumes after the reports already made, at StartTime plus frequency ×
            // generated hours. With a frequency of 24 and 2 reports made, the first new report
            // starts 48 hours after StartTime.
            DateTime startTime = (DateTime)Settings.SystemAnalysis.StartTime.Value + new TimeSpan((int)(frequency * (uint)generatedCount), 0, 0);
            // Each report covers frequency hours.
            TimeSpan reportDuration = new TimeSpan((int)frequency, 0, 0);

            // Start time + ReportCount * frequency = endTime
            DateTime endTime = startTime + new TimeSpan((int)(frequency * reportCount), 0, 0);

            // Clears a completion toast left over from an earlier series.
            WithdrawReportCompleteToast(SystemAnalysisCompleteToastFriendlyName);

            while (!token.IsCancellationRequested)
            {
                // Wait before generated report.
                if (DateTime.Now < endTime)
                {
                    // Sleeps up to one minute per pass, waking early on pause or cancel. Once the
                    // end has passed, passes run without waiting.
                    token.WaitHandle.WaitOne(60_000);
                }

                // Check if the system report needs to be generated
                DateTime currentTime = token.IsCancellationRequested ? DateTime.Now : startTime + reportDuration;
                // currentTime is the end of the current report: the scheduled boundary normally,
                // or now when the token fired, so a cancelled run produces a shorter last report.
                if (DateTime.Now >= currentTime || token.IsCancellationRequested)
                {
                    // A paused run writes nothing; a stopped run, or one whose window is due,
                    // writes a report and advances.
                    if (!_SystemPauseTokenSource.Token.IsCancellationRequested)
                    {
                        // The file name embeds the report start as MMddyyyyHHmmss, so each window
                        // gets its own file.
                        string summaryFilePath = Path.Combine(_SystemDataFolder, $"summary_{startTime:MMddyyyyHHmmss}.xml");
                        GenerateReport(startTime, currentTime, summaryFilePath, GetReportFilter());
                        // The next window starts where this one ended. The count below is raised
                        // even if the generator produced no file.
                        startTime = currentTime;
                        // Persisted at once, so a later pause and resume starts after this report.
                        Settings.SystemAnalysis.GeneratedReportCount.Value += 1;
                    }

                    // Check if the system report are generated completely and cancelled
                    if (--pendingReportCount <= 0 || token.IsCancellationRequested)
                    {
                        // Performance mode is released here only when the series has finished; on
                        // pause or stop, the calling method has already released it.
                        if (!token.IsCancellationRequested)
                        {
                            TurnOffPerformanceMode();
                        }
                        break;
                    }
                }
            }

            // When no report was made at all, for example after a pause before the first one, the
            // end time and toasts are left unchanged.
            if ((uint)Settings.SystemAnalysis.GeneratedReportCount.Value > 0)
            {
                // The end is the planned end or now, whichever is earlier.
                Settings.SystemAnalysis.EndTime.Value = new DateTime(Math.Min(endTime.Ticks, DateTime.Now.Ticks), DateTimeKind.Local);

                // Refresh the toast
                WithdrawReportCompleteToast("SystemAnalysisProgressing");
                SendReportCompleteToast(SystemAnalysisCompleteToastFriendlyName, "Toast_AnalysisSystemComplete_Title", "Toast_AnalysisSystemComplete_Button", GenericToastAction.ViewAnalyticsReports);
                // For a completed or stopped series, ReportCount is set to the number of reports
                // made, so a stopped series is treated as finished with fewer reports; a paused
                // series keeps its target for resuming.
                if (!_SystemPauseTokenSource.Token.IsCancellationRequested)
                {
                    _Log.Info($"System analysis completed and generated {Settings.SystemAnalysis.GeneratedReportCount.Value} reports with a duration of {((DateTime)Settings.SystemAnalysis.EndTime.Value - (DateTime)Settings.SystemAnalysis.StartTime.Value).TotalHours:F2} hours");
                    // The system report has been generated completely and the value of the reportCount is vertified before recording task, do not load the value from registry.
                    Settings.SystemAnalysis.ReportCount.Value = Settings.SystemAnalysis.GeneratedReportCount.Value;
                }
                else
                {
                    _Log.Info($"System analysis cancelled and generated {Settings.SystemAnalysis.GeneratedReportCount.Value} reports with a duration of {((DateTime)Settings.SystemAnalysis.EndTime.Value - (DateTime)Settings.SystemAnalysis.StartTime.Value).TotalHours:F2} hours");
                }
            }
            // Telemetry is always sent, with the frequency, the configured count and a status. The
            // status reads Cancelled for both pause and stop, because both fire the composite
            // token.
            Plugin<Analytics>.Instance.CommandRouter?.Get<ITelemetry>()?.Send(new TelemetryReportGeneratedEvent(nameof(ReportType.System), frequency, reportCount, token.IsCancellationRequested ? "Cancelled" : "Completed"));
            // Makes the task end cancelled on pause or stop, which the pause and stop methods
            // catch.
            token.ThrowIfCancellationRequested();
        }
        #endregion

        /// <summary>
        /// Turn setting category flags to report filter flags
        /// </summary>
        /// <returns>REPORT_FILTER flags</returns>
        private ReportFilter GetReportFilter()
        {
            // The setting's integer bits are reinterpreted directly as ReportFilter, so the
            // category bits must line up with the enum's bits.
            return (ReportFilter)(int)Settings.SystemAnalysis.Category.Value;
        }

        /// <summary>
        /// Create process information from processInfos
        /// </summary>
        /// <param name="processInfos">The process infos to convert</param>
        /// <param name="itemCount">The number of the process info</param>
        /// <returns>An array of PerformanceCounter</returns>
        [ExcludeFromCodeCoverage]
        private PerformanceCounter[] ToDoPerformanceCounters(ProcessInfo[] processInfos, int itemCount)
        {
            // Never returns null; an empty array results when nothing qualifies.
            IList<PerformanceCounter> list = new List<PerformanceCounter>();
            if (processInfos != null && processInfos.Length > 0)
            {
                // Reads at most itemCount entries and never past the array: an itemCount of 3 over
                // a 5-slot array reads slots 0 to 2.
                for (int i = 0; i < itemCount && i < processInfos.Length; ++i)
                {
                    ProcessInfo processInfo = processInfos[i];
                    // Entries with no name, or with a value of 0 or less, are dropped: of three
                    // entries read with one unnamed, two counters result.
                    if (!string.IsNullOrEmpty(processInfo.processName) && processInfo.value > 0)
                    {
                        PerformanceCounter performanceCounter = new PerformanceCounter();
                        performanceCounter.ProcessName = processInfo.processName;
                        performanceCounter.Value = processInfo.value;
                        list.Add(performanceCounter);
                    }
                }
            }
            return list.ToArray();
        }

        [ExcludeFromCodeCoverage]
        private void SendReportCompleteToast(string friendlyName, string titleId, string buttonId, GenericToastAction action)
        {
            // A new Guid is made for each toast, while the friendly name is what
            // WithdrawReportCompleteToast later matches, so each report type uses one fixed name.
            OneButtonToastTemplate template = new OneButtonToastTemplate(Guid.NewGuid(),
                                                                         friendlyName,
                                                                         nameof(RalveZa.Contract.Analytics.IAnalytics),
                                                                         titleId,
                                                                         null,
                                                                         action.ToString(),
                                                                         buttonId);

            IToast toast = Plugin<Analytics>.Instance.CommandRouter.Get<IToast>();
            ToastNotificationModel notification = template.ToToast();
            toast.Add(notification);
        }
        [ExcludeFromCodeCoverage]
        private void WithdrawReportCompleteToast(string friendlyName)
        {
            // Used at the start of a run to clear a previous completion toast, and at the end of a
            // run to clear the progress toast.
            Plugin<Analytics>.Instance.CommandRouter.Get<IToast>().RemoveToastFromActionCenterByFriendlyName(friendlyName);
        }

        [ExcludeFromCodeCoverage]
        private DateTime GetProcessStartTime(string processName)
        {
            // If several processes share the name, the first one returned is used. StartTime is in
            // local time, which matches DateTime.Now in IsInitialized.
            Process[] processes = Process.GetProcessesByName(processName);
            if (processes.Length != 0)
            {
                return processes[0].StartTime;
            }
            // MinValue is the "not running" marker that IsInitialized checks.
            return DateTime.MinValue;
        }
    }
}
