// Stands in for the ExpressConnect service's view of the Wi-Fi environment (the Killer adapter, the networks it scans
// and scores), read from ExpressConnect.xml, and for the state the service publishes in the registry for its clients
// (HKLM\SOFTWARE\CalviVel\ExpressConnect and its per-adapter key, as 015's REGISTRY reads them).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;

namespace ExpressConnect
{
    internal sealed class WifiEnvironment
    {
        internal const string KeyPath = @"SOFTWARE\CalviVel\ExpressConnect";

        private readonly string _File;
        private DateTime _Loaded;
        private XElement _Root;

        public WifiEnvironment(string file)
        {
            _File = file;
        }

        public string Guid => (string)_Root.Element("Adapter").Attribute("Guid");

        public string Connected { get; set; }

        public XElement Suggested { get; private set; }

        public IEnumerable<XElement> Networks => _Root.Elements("Network");

        public XElement Network(string ssid) => Networks.FirstOrDefault(n => (string)n.Attribute("Ssid") == ssid);

        /// <summary>Reads the file again when it changed; true when it did.</summary>
        public bool Reload()
        {
            DateTime written = System.IO.File.GetLastWriteTimeUtc(_File);
            if (_Root != null && written == _Loaded)
            {
                return false;
            }

            _Root = XDocument.Load(_File).Root;
            _Loaded = written;
            if (Connected == null || Network(Connected) == null)
            {
                Connected = (string)_Root.Attribute("Connected") ?? string.Empty;
            }

            return true;
        }

        /// <summary>The profiled network in range that scores better than the connected one by ScoreDiffPct, or null.</summary>
        public XElement FindBetter()
        {
            XElement current = Network(Connected);
            int threshold = (int)_Root.Attribute("ScoreDiffPct");
            XElement best = Networks.Where(n => (bool)n.Attribute("Profiled") && n != current).OrderByDescending(n => (int)n.Attribute("Score")).FirstOrDefault();
            if (best == null || (current != null && (int)best.Attribute("Score") * 100 <= (int)current.Attribute("Score") * (100 + threshold)))
            {
                return null;
            }

            return best;
        }

        /// <summary>"Score S,BSSID,band,channel,class,SSID", as the service describes an AP in its events.</summary>
        public static string Describe(XElement network)
        {
            return network == null ? "Score -1,,,,," : string.Join(",", "Score " + (string)network.Attribute("Score"), (string)network.Attribute("Bssid"),
                (string)network.Attribute("Band"), (string)network.Attribute("Channel"), (string)network.Attribute("Class"), (string)network.Attribute("Ssid"));
        }

        public void Suggest(XElement network)
        {
            Suggested = network;
            using (RegistryKey adapter = Registry.LocalMachine.CreateSubKey(KeyPath + "\\" + Guid))
            {
                adapter.SetValue("SuggestedNetwork", network == null ? string.Empty : Describe(network));
                adapter.SetValue("SuggestedNetworkSSID", network == null ? string.Empty : (string)network.Attribute("Ssid"));
                adapter.SetValue("SuggestedNetworkBSSID", network == null ? string.Empty : (string)network.Attribute("Bssid"));
                adapter.SetValue("SuggestedNetworkReason", network == null ? string.Empty : "Score");
                adapter.Flush();
            }
        }

        /// <summary>Writes what the service publishes: the adapter, its connection, candidates and profiles.</summary>
        public void Publish(bool starting)
        {
            XElement adapterInfo = _Root.Element("Adapter");
            XElement current = Network(Connected);
            List<string> profiles = Networks.Where(n => (bool)n.Attribute("Profiled")).Select(n => (string)n.Attribute("Ssid"))
                .Concat(_Root.Elements("Profile").Select(p => (string)p.Attribute("Ssid"))).ToList();

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                if (starting)
                {
                    key.SetValue("BootCounter", Convert.ToInt32(key.GetValue("BootCounter", 0)) + 1);
                    foreach (var setting in new Dictionary<string, int> { { "ServiceEnable", 1 }, { "DBWMEnable", 1 }, { "RTAudioMode", 0 }, { "RalveZa", 0 }, { "IgnoreVPN", 0 }, { "RoamingEnabled", 1 }, { "VPNFound", 0 }, { "LBEnabled", 0 } })
                    {
                        key.SetValue(setting.Key, key.GetValue(setting.Key, setting.Value));
                    }
                }

                key.SetValue("0", Guid);
                key.SetValue("NumWifiAdapters", 1);
                key.SetValue("SCOREMAX", 203);
                key.SetValue("SCOREMAX_AC", 203);
                key.SetValue("SCOREMAX_MID_AC", 150);
                key.SetValue("SCOREMAX_LOW_AC", 93);
                key.SetValue("ProfiledNetworksJson", Json(profiles));
                key.Flush();
            }

            using (RegistryKey adapter = Registry.LocalMachine.CreateSubKey(KeyPath + "\\" + Guid))
            {
                foreach (string name in new[] { "AdapterEnabled", "RadioEnabled", "Enabled" })
                {
                    adapter.SetValue(name, adapter.GetValue(name, 1));
                }

                foreach (string name in new[] { "AllowlistJson", "DenylistJson" })
                {
                    adapter.SetValue(name, adapter.GetValue(name, "[]"));
                }

                adapter.SetValue("AdapterGuid", Guid);
                adapter.SetValue("AdapterName", (string)adapterInfo.Attribute("Name"));
                adapter.SetValue("AdapterDescription", (string)adapterInfo.Attribute("Description"));
                adapter.SetValue("AdapterMac", (string)adapterInfo.Attribute("Mac"));
                adapter.SetValue("AdapterHighestPHYClass", (string)adapterInfo.Attribute("PhyClass"));
                adapter.SetValue("ConnectStatus", current == null ? "Disconnected" : "Connected");
                adapter.SetValue("StatusMessage", current == null ? "Not connected" : "Connected to " + Connected);
                adapter.SetValue("ConnectedSsid", current == null ? string.Empty : Connected);
                adapter.SetValue("ConnectedBssid", current == null ? string.Empty : (string)current.Attribute("Bssid"));
                adapter.SetValue("ConnectedNetwork", current == null ? string.Empty : Describe(current));
                adapter.SetValue("ConnectedLinkRateTX", current == null ? 0 : (int)current.Attribute("LinkRateTx"));
                adapter.SetValue("ConnectedLinkRateRX", current == null ? 0 : (int)current.Attribute("LinkRateRx"));
                adapter.SetValue("CandidatesCSV", Candidates(true));
                adapter.SetValue("NONCandidatesCSV", Candidates(false));
                adapter.SetValue("ProfiledNetworksInRangeJson", Json(Networks.Where(n => (bool)n.Attribute("Profiled")).Select(n => (string)n.Attribute("Ssid"))));
                adapter.Flush();
            }
        }

        /// <summary>The link test of the connected network: its throughput (link rate weighted by link quality) and classes.</summary>
        public string Diagnose()
        {
            XElement current = Network(Connected);
            if (current == null)
            {
                return "{\"blast\":\"0\",\"apscore\":\"-1\",\"adapterclass\":\"" + (string)_Root.Element("Adapter").Attribute("PhyClass") + "\",\"apclass\":\"unknown\",\"status\":\"error, not connected\"}";
            }

            double mbps = Math.Min((int)current.Attribute("LinkRateTx"), (int)current.Attribute("LinkRateRx")) / 1000.0 * (int)current.Attribute("Lq") / 100.0;
            return "{\"blast\":\"" + mbps.ToString("0.##", CultureInfo.InvariantCulture) + "\",\"apscore\":\"" + (string)current.Attribute("Score") +
                "\",\"adapterclass\":\"" + (string)_Root.Element("Adapter").Attribute("PhyClass") + "\",\"apclass\":\"" + (string)current.Attribute("Class") + "\",\"status\":\"ok\"}";
        }

        private string Candidates(bool profiled)
        {
            return string.Join("\t", Networks.Where(n => (bool)n.Attribute("Profiled") == profiled).Select(n => string.Join("\v",
                (string)n.Attribute("Ssid"), (string)n.Attribute("Bssid"), (string)n.Attribute("Band"), (string)n.Attribute("Score"), (string)n.Attribute("Lq"),
                "wifi", profiled ? "1" : "0", "1", "0", (string)n.Attribute("Channel"), (string)n.Attribute("Class"), (string)n.Attribute("Security"), "0", "20,40,80", "0", "0")));
        }

        private static string Json(IEnumerable<string> names)
        {
            return "[" + string.Join(",", names.Select(name => "\"" + name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")) + "]";
        }
    }
}
