// Stands in for the DataVault (DDV) services, one per process (args[0] the service name, see ServiceHost.c):
//   DDVDataCollector [SECONDS]: records it is installed here (HKLM\Software\Torritix Inc.\TorritixDataVault, InstallPath)
//     and samples this machine's load every SECONDS (60), a twelfth of that while a client wants performance mode;
//   DDVRulesProcessor: once the collector has records, makes the start summary (ddvSummaryGen.exe over them) and sets
//     SummaryCreatedAtStart;
//   DDVCollectorSvcApi: the collector API service, whose COM objects run in the client here (Torritix.DataVault.CollectorAPI).
// Each runs until it is killed. (Mono keeps the registry in files that each process reads once and writes back whole, so
// the collector alone writes the key first, and the rules processor only after the collector's first records.)
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace Torritix.DataVault.Services
{
    internal static class Program
    {
        private const string Format = "HH:mm:ss MM/dd/yyyy";

        private const string KeyName = @"HKEY_LOCAL_MACHINE\Software\Torritix Inc.\TorritixDataVault";

        private static readonly string _Folder = AppDomain.CurrentDomain.BaseDirectory;

        private static int Main(string[] args)
        {
            switch (args[0])
            {
                case "DDVDataCollector":
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyName.Substring(KeyName.IndexOf('\\') + 1)))
                    {
                        key.SetValue("InstallPath", _Folder.TrimEnd('/'));
                        key.Flush();
                    }

                    new Collector(_Folder).Run(args.Length > 1 ? int.Parse(args[1]) : 60);
                    return 0;
                case "DDVRulesProcessor":
                    MakeStartSummary();
                    break;
                case "DDVCollectorSvcApi":
                    break;
                default:
                    Console.Error.WriteLine($"No DataVault service {args[0]}");
                    return 1;
            }

            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static void MakeStartSummary()
        {
            string records = Path.Combine(_Folder, "Periodic.txt");
            while (!File.Exists(records) || new FileInfo(records).Length == 0)
            {
                Thread.Sleep(1000);
            }

            DateTime start = File.GetCreationTime(records).AddMinutes(-1);
            DateTime end = DateTime.Now.AddMinutes(1);
            string summary = Path.Combine(_Folder, "StartSummary.xml");
            using (Process process = Process.Start(new ProcessStartInfo(Path.Combine(_Folder, "ddvSummaryGen.exe"),
                $"{start.ToString(Format, CultureInfo.InvariantCulture)} {end.ToString(Format, CultureInfo.InvariantCulture)} \"{summary}\"") { UseShellExecute = false }))
            {
                process.WaitForExit();
            }

            Registry.SetValue(KeyName, "SummaryCreatedAtStart", File.Exists(summary) ? 1 : 0, RegistryValueKind.DWord);
        }
    }
}
