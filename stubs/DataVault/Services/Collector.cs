// Part of the stand-in for the DataVault collector service (DDVDataCollector): samples this machine's load from /proc and
// /sys and appends periodic records to Periodic.txt in the DDV folder, in the form the collector API stand-in reads
// (DDVPeriodic2.cs): CPU (utilization, frequency, temperature), memory (major page faults a second, available and total
// MB), the first disk (free and total bytes of /, % of the time spent reading and writing), the thermal zones. Clients in
// PerformanceMode.txt make it sample twelve times as often.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace Torritix.DataVault.Services
{
    internal sealed class Collector
    {
        private readonly string _Folder;
        private long[] _Cpu;
        private long _MajorFaults = -1;
        private long[] _Disk;
        private DateTime _Last;

        internal Collector(string folder)
        {
            _Folder = folder;
        }

        internal void Run(int seconds)
        {
            while (true)
            {
                Sample();
                string mode = Path.Combine(_Folder, "PerformanceMode.txt");
                bool performanceMode = File.Exists(mode) && File.ReadAllLines(mode).Any(l => l.Length > 0);
                Thread.Sleep(TimeSpan.FromSeconds(performanceMode ? Math.Max(1, seconds / 12) : seconds));
            }
        }

        private void Sample()
        {
            DateTime now = DateTime.Now;
            double elapsed = _Last == default ? 0 : (now - _Last).TotalSeconds;
            _Last = now;
            long time = now.ToFileTime();
            var records = new List<string>();

            long[] cpu = File.ReadLines("/proc/stat").First().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(long.Parse).ToArray();
            int temperature = ReadThermalZones().FirstOrDefault();
            if (_Cpu != null)
            {
                long total = cpu.Sum() - _Cpu.Sum();
                long idle = cpu[3] + cpu[4] - _Cpu[3] - _Cpu[4];
                int utilization = total > 0 ? (int)(100 * (total - idle) / total) : 0;
                records.Add($"PERIODIC_RECORD_CPU_DATA {time} 0 0 100 {temperature} {utilization} {ReadFrequency()}");
            }

            _Cpu = cpu;

            Dictionary<string, long> memory = File.ReadLines("/proc/meminfo")
                .Select(l => l.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .ToDictionary(f => f[0], f => long.Parse(f[1]));
            long majorFaults = File.ReadLines("/proc/vmstat").Where(l => l.StartsWith("pgmajfault ")).Select(l => long.Parse(l.Substring(11))).First();
            if (_MajorFaults >= 0 && elapsed > 0)
            {
                records.Add($"PERIODIC_RECORD_MEMORY_DATA {time} {(long)((majorFaults - _MajorFaults) / elapsed)} {memory["MemAvailable"] / 1024} {memory["MemTotal"] / 1024}");
            }

            _MajorFaults = majorFaults;

            // The first whole disk: reads, ms reading, writes, ms writing (fields 4, 7, 8, 11 of /proc/diskstats).
            string[] disk = File.ReadLines("/proc/diskstats")
                .Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                .FirstOrDefault(f => f[2].StartsWith("sd") || f[2].StartsWith("vd") || f[2].StartsWith("nvme") && !f[2].Contains('p'));
            if (disk != null)
            {
                long[] counters = { long.Parse(disk[6]), long.Parse(disk[10]) };
                if (_Disk != null && elapsed > 0)
                {
                    var root = new DriveInfo("/");
                    int read = (int)Math.Min(100, (counters[0] - _Disk[0]) / (10 * elapsed));
                    int write = (int)Math.Min(100, (counters[1] - _Disk[1]) / (10 * elapsed));
                    records.Add($"PERIODIC_RECORD_DISK_DATA {time} 0 {root.AvailableFreeSpace} {root.TotalSize} {read} {write} {Math.Min(100, read + write)}");
                }

                _Disk = counters;
            }

            int sensor = 0;
            foreach (int reading in ReadThermalZones())
            {
                records.Add($"PERIODIC_RECORD_THERMISTOR_TEMPERATURE {time} {sensor++} {reading}");
            }

            File.AppendAllLines(Path.Combine(_Folder, "Periodic.txt"), records);
        }

        private static IEnumerable<int> ReadThermalZones()
        {
            return Directory.Exists("/sys/class/thermal")
                ? Directory.GetDirectories("/sys/class/thermal", "thermal_zone*")
                    .Where(d => File.Exists(Path.Combine(d, "temp")))
                    .Select(d => int.Parse(File.ReadAllText(Path.Combine(d, "temp")).Trim()) / 1000)
                    .ToList()
                : new List<int>();
        }

        private static int ReadFrequency()
        {
            return (int)File.ReadLines("/proc/cpuinfo")
                .Where(l => l.StartsWith("cpu MHz"))
                .Select(l => double.Parse(l.Substring(l.IndexOf(':') + 1), CultureInfo.InvariantCulture))
                .DefaultIfEmpty()
                .Average();
        }
    }
}
