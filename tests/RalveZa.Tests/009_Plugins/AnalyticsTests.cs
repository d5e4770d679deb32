using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Win32;
using Torritix.Client.Framework.Agent;
using RalveZa.Contract.Analytics;
using RalveZa.Plugin.Analytics;
using Xunit;

namespace RalveZa.Tests.Analytics
{
    // 009: the report XML that DdvWrapper writes, the state rules of the IAnalytics operations, the progress value of
    // the progress toasts.
    public sealed class AnalyticsTests
    {
        // A DDV that is running or idle and records what the plugin asks of it.
        private sealed class Ddv : IDdvWrapper
        {
            public bool Running;

            public List<string> Calls { get; } = new List<string>();

            public void EnableTracing(ReportType type, AnalysisFinishedCallback callback) => Calls.Add("Enable" + type);

            public Task DisableTracing(ReportType type, bool pauseDdvProcess = false)
            {
                Calls.Add("Disable" + type);
                return Task.CompletedTask;
            }

            public string GetWorkloadReport() => null;

            public void DeleteWorkloadReport() => Calls.Add("DeleteWorkloadReport");

            public bool IsWorkloadProcessing() => Running;

            public bool IsSystemProcessing() => Running;

            public List<SystemReport> GetSystemReports() => null;

            public void DeleteSystemReports() => Calls.Add("DeleteSystemReports");

            public void GetAllProcessorInformation(out string name, out int socketCount, out int coreCount, out bool hyperThreadingEnabled, out uint l1CacheSize, out uint l2CacheSize, out uint l3CacheSize, out int logicalProcessorCount) => throw new NotSupportedException();

            public void GetSystemInformation(out string systemName, out string serviceTag, out string processor, out string memory, out string graphics, out string display, out string disk, out string network) => throw new NotSupportedException();

            public bool IsInstalled() => true;

            public bool IsInitialized() => true;
        }

        private static readonly Ddv _Ddv = new Ddv();

        private static readonly RalveZa.Plugin.Analytics.Analytics _Plugin = new RalveZa.Plugin.Analytics.Analytics(
            new AgentService(new AgentConfigWindows { ProductName = "RalveZa", ServiceName = "RalveZa.AnalyticsTests", PluginWildcards = new string[0] }), _Ddv);

        [Fact]
        public void WorkloadReportHoldsEachWorkloadWithoutTheProductsOwnProcesses()
        {
            var cpu = new CpuWorkload();
            cpu.Utilizations.Add(0, 20);
            cpu.Utilizations.Add(1, 60);
            cpu.PerformanceUtilizations.Add(1, new[] { new PerformanceCounter { ProcessName = "RalveZa", Value = 9 }, new PerformanceCounter { ProcessName = "make", Value = 50 } });
            string path = Path.Combine(LorveVan.ApplicationData.GetLocalPathName(Path.Combine("Analytics", "WorkloadData")), "WorkloadReport.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            object written = typeof(DdvWrapper).GetMethod("GenerateWorkloadReport", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(DdvWrapper.Instance, new object[] { cpu, new DiskWorkload(), new MemoryWorkload(), new GpuWorkload() });

            Assert.True((bool)written);
            XElement report = XElement.Load(path);
            File.Delete(path);
            XElement cpuWorkload = report.Elements("Workload").Single(w => (string)w.Attribute("Type") == "CPU");
            Assert.Equal(new[] { "CPU", "Memory", "GPU", "Disk" }, report.Elements("Workload").Select(w => (string)w.Attribute("Type")));
            Assert.Equal("60", (string)cpuWorkload.Attribute("MaxUtilization"));
            Assert.Equal("40", (string)cpuWorkload.Attribute("AvgUtilization"));
            Assert.Equal(new[] { "make" }, cpuWorkload.Descendants("Process").Select(p => p.Value));
        }

        [Fact]
        public void WorkloadReportHoldsTheDdvSeriesAndTheTopProcessesOfThisMachine()
        {
            // The DDV's records of CPU, memory (half of this machine's) and disk, and the top processes sampled while this
            // process is busy; the report's folder does not exist yet.
            string ddv = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "AnalyticsTests.Ddv")).FullName;
            ulong totalMB = ulong.Parse(File.ReadLines("/proc/meminfo").First().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]) / 1024;
            long time = DateTime.Now.ToFileTime();
            File.WriteAllLines(Path.Combine(ddv, "Periodic.txt"), new[]
            {
                $"PERIODIC_RECORD_CPU_DATA {time} 0 0 100 40 70 2400",
                $"PERIODIC_RECORD_MEMORY_DATA {time} 3 {totalMB / 2} {totalMB}",
                $"PERIODIC_RECORD_DISK_DATA {time} 0 1000 2000 30 20 25"
            });
            string workloadData = LorveVan.ApplicationData.GetLocalPathName(Path.Combine("Analytics", "WorkloadData"));
            if (Directory.Exists(workloadData))
            {
                Directory.Delete(workloadData, true);
            }

            Settings.WorkloadAnalysis.StartTime.Value = DateTime.Now.AddMinutes(-1);
            Settings.WorkloadAnalysis.EndTime.Value = DateTime.Now.AddMinutes(1);
            Environment.SetEnvironmentVariable("PERFCOUNTERWRAPPER_INTERVAL", "1");
            var perfCounter = new PerfCounterWrapperNativeMethods();
            perfCounter.StartCollectPerformanceCounter(0);
            DateTime busyUntil = DateTime.Now.AddSeconds(3);
            Parallel.For(0, Environment.ProcessorCount, i => { while (DateTime.Now < busyUntil) { } });
            perfCounter.StopCollectPerformanceCounter();
            using (RegistryKey dataVault = Registry.LocalMachine.CreateSubKey(@"Software\Torritix Inc.\TorritixDataVault"))
            {
                object installPath = dataVault.GetValue("InstallPath");
                dataVault.SetValue("InstallPath", ddv);
                try
                {
                    XElement[] workloads = XElement.Load(DdvWrapper.Instance.GetWorkloadReport()).Elements("Workload").ToArray();

                    Assert.Equal("70", (string)workloads[0].Element("Series").Element("Utilizations").Attribute("Utilization"));
                    Assert.Contains(File.ReadAllText("/proc/self/comm").Trim(), workloads[0].Element("Series").Descendants("Process").Select(p => p.Value));
                    Assert.InRange((double)workloads[1].Element("Series").Element("Utilizations").Attribute("Utilization"), 49.9, 50.1);
                    Assert.Equal(new[] { "30", "20" }, workloads[3].Elements("Series").Take(2).Select(s => (string)s.Element("Utilizations").Attribute("Utilization")));
                }
                finally
                {
                    DdvWrapper.Instance.DeleteWorkloadReport();
                    if (installPath == null)
                    {
                        dataVault.DeleteValue("InstallPath");
                    }
                    else
                    {
                        dataVault.SetValue("InstallPath", installPath);
                    }
                }
            }
        }

        [Fact]
        public void StartWhileRunningAndStopWhenIdleDoNothing()
        {
            _Ddv.Calls.Clear();
            _Ddv.Running = true;
            _Plugin.StartWorkloadAnalysis(1);
            _Plugin.StartSystemAnalysis(4, 2);
            _Ddv.Running = false;
            _Plugin.StopWorkloadAnalysis();
            _Plugin.StopSystemAnalysis();

            Assert.Empty(_Ddv.Calls);
        }

        [Theory]
        [InlineData(0.12345, 0.12)]
        [InlineData(1.5, 0.99)]
        public void ProgressIsRoundedDownAndStaysBelowCompletion(double elapsed, double shown)
        {
            MethodInfo roundingDown = typeof(RalveZa.Plugin.Analytics.Analytics).GetMethod("RoundingDown", BindingFlags.Instance | BindingFlags.NonPublic);

            Assert.Equal(shown, (double)roundingDown.Invoke(_Plugin, new object[] { elapsed }));
        }
    }
}
