// Stands in for the DataVault COM class DDVComInterface2 (Torritix.DataVault.CollectorAPI): the client side of the DDV
// collector service. Its install folder is where the collector's setup put it (HKLM\Software\Torritix Inc.\
// TorritixDataVault, InstallPath, written by the collector stand-in when it starts); the clients asking for performance
// mode are kept in PerformanceMode.txt there (one name a line), which the collector reads to sample more often; the
// periodic records are read from the collector's Periodic.txt there.
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Torritix.DataVault.CollectorAPI
{
    public class DDVComInterface2 : IDDVConfig2, IDDVRawPeriodicInterface2
    {
        internal const string KeyName = @"HKEY_LOCAL_MACHINE\Software\Torritix Inc.\TorritixDataVault";

        public string GetInstallationFolder()
        {
            return Registry.GetValue(KeyName, "InstallPath", null) as string
                ?? throw new InvalidOperationException("DataVault is not installed");
        }

        public IDDVPeriodic2 GetPeriodicInstance()
        {
            return new DDVPeriodic2(Path.Combine(GetInstallationFolder(), "Periodic.txt"));
        }

        public void TurnOnPerformanceMode(string clientName)
        {
            string path = Path.Combine(GetInstallationFolder(), "PerformanceMode.txt");
            var clients = File.Exists(path) ? File.ReadAllLines(path).ToList() : new System.Collections.Generic.List<string>();
            if (!clients.Contains(clientName))
            {
                clients.Add(clientName);
            }

            File.WriteAllLines(path, clients);
        }

        public void TurnOffPerformanceMode(string clientName)
        {
            string path = Path.Combine(GetInstallationFolder(), "PerformanceMode.txt");
            if (File.Exists(path))
            {
                File.WriteAllLines(path, File.ReadAllLines(path).Where(c => c != clientName));
            }
        }
    }
}
