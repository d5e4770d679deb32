// Stands in for DataVault's ddvSummaryGen.exe: writes the summary of the collector's periodic records between two times
// as XML, one element per category not left out with -d (Battery, Thermal, Fan, Processor, Memory, Network, Storage),
// with the number of samples and the average and maximum of what the records hold for it.
//   ddvSummaryGen HH:mm:ss MM/dd/yyyy HH:mm:ss MM/dd/yyyy SUMMARY.xml [-d CATEGORY]...
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Torritix.DataVault.CollectorAPI;

namespace Torritix.DataVault.SummaryGen
{
    internal static class SummaryGen
    {
        private static readonly string[] _Categories = { "Battery", "Thermal", "Fan", "Processor", "Memory", "Network", "Storage" };

        private static int Main(string[] args)
        {
            const string format = "HH:mm:ss MM/dd/yyyy";
            if (args.Length < 5)
            {
                Console.Error.WriteLine("Usage: ddvSummaryGen HH:mm:ss MM/dd/yyyy HH:mm:ss MM/dd/yyyy SUMMARY.xml [-d CATEGORY]...");
                return 1;
            }

            DateTime start = DateTime.ParseExact(args[0] + " " + args[1], format, CultureInfo.InvariantCulture);
            DateTime end = DateTime.ParseExact(args[2] + " " + args[3], format, CultureInfo.InvariantCulture);
            var excluded = new HashSet<string>();
            for (int i = 5; i + 1 < args.Length; i += 2)
            {
                excluded.Add(args[i + 1]);
            }

            var values = _Categories.ToDictionary(c => c, c => new List<double>());
            IDDVPeriodic2 periodic = new DDVComInterface2().GetPeriodicInstance();
            try
            {
                periodic.GetFirstRecord(out PERIODIC_RECORD_TYPE type, out long time);
                while (true)
                {
                    DateTime at = DateTime.FromFileTime(time);
                    if (at >= start && at <= end)
                    {
                        Add(periodic, type, values);
                    }

                    periodic.GetNextRecord(out type, out time);
                }
            }
            catch (COMException)
            {
            }

            new XElement("Summary",
                new XAttribute("Start", start.ToString("s")),
                new XAttribute("End", end.ToString("s")),
                _Categories.Where(c => !excluded.Contains(c)).Select(c => new XElement(c,
                    new XAttribute("Samples", values[c].Count),
                    new XAttribute("Average", values[c].DefaultIfEmpty().Average().ToString("F1", CultureInfo.InvariantCulture)),
                    new XAttribute("Maximum", values[c].DefaultIfEmpty().Max().ToString("F1", CultureInfo.InvariantCulture)))))
                .Save(args[4]);
            return 0;
        }

        private static void Add(IDDVPeriodic2 periodic, PERIODIC_RECORD_TYPE type, Dictionary<string, List<double>> values)
        {
            switch (type)
            {
                case PERIODIC_RECORD_TYPE.PERIODIC_RECORD_CPU_DATA:
                    periodic.GetCpuData(out _, out _, out _, out _, out int utilization, out _);
                    values["Processor"].Add(utilization);
                    break;
                case PERIODIC_RECORD_TYPE.PERIODIC_RECORD_THERMISTOR_TEMPERATURE:
                    periodic.GetThermTemperature(out _, out int reading);
                    values["Thermal"].Add(reading);
                    break;
                case PERIODIC_RECORD_TYPE.PERIODIC_RECORD_MEMORY_DATA:
                    periodic.GetMemoryData(out _, out ulong available, out ulong total);
                    values["Memory"].Add(total > 0 ? 100.0 * (total - available) / total : 0);
                    break;
                case PERIODIC_RECORD_TYPE.PERIODIC_RECORD_DISK_DATA:
                    periodic.GetDiskData(out _, out _, out _, out _, out _, out int diskUtilization);
                    values["Storage"].Add(diskUtilization);
                    break;
            }
        }
    }
}
