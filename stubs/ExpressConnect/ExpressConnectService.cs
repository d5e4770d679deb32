// Stands in for the Killer ExpressConnect service (expressconnectd.exe): serves 015 ExpressConnectApi's commands on the
// pipe \\.\pipe\ZALROTRAPipe and its event subscription on \\.\pipe\ZALROTRAPipe_N (Unix sockets of those names in
// $TMPDIR, /tmp when unset, as stubs/native/kernel32pipe.c connects them; messages are UTF-16 JSON, each preceded by
// its 4-byte length). It publishes its state in the registry (WifiEnvironment), keeps the machine record of its
// activity database (%ProgramData%\RivetNetworks\ExpressConnect\ActivityLog\ActivityLog.db, lines "Name=Value"), and
// watches ExpressConnect.xml (or the file named by the first argument): when a profiled network comes to score
// better than the connected one, it suggests it (registry SuggestedNetwork*, event ExpressConnect.Suggestion.AP).
// A command without its access token ("art") is refused with "code":100, as the service refuses unauthorized clients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using Microsoft.Win32;

namespace ExpressConnect
{
    internal static class ExpressConnectService
    {
        private static readonly object _Lock = new object();
        private static readonly List<Socket> _Subscribers = new List<Socket>();
        private static WifiEnvironment _Wifi;

        private static int Main(string[] args)
        {
            string file = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExpressConnect.xml");
            _Wifi = new WifiEnvironment(file);
            _Wifi.Reload();
            _Wifi.Publish(true);
            WriteActivityLog();

            Listen("ZALROTRAPipe", Serve);
            Listen("ZALROTRAPipe_N", Subscribe);
            Console.WriteLine("ExpressConnect service stand-in: serving adapter " + _Wifi.Guid + ", connected to '" + _Wifi.Connected + "'");

            while (true)
            {
                lock (_Lock)
                {
                    if (_Wifi.Reload())
                    {
                        _Wifi.Publish(false);
                    }

                    Review();
                }

                Thread.Sleep(1000);
            }
        }

        private static void WriteActivityLog()
        {
            string db = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RivetNetworks", "ExpressConnect", "ActivityLog", "ActivityLog.db");
            string machineId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
            Guid guid = new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(machineId)));
            Directory.CreateDirectory(Path.GetDirectoryName(db));
            File.WriteAllLines(db, new[]
            {
                "GUID={" + guid.ToString().ToUpperInvariant() + "}",
                "Country=" + System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName,
                "SystemModel=" + Dmi("product_name"),
                "SystemManufacturer=" + Dmi("sys_vendor"),
            });
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(WifiEnvironment.KeyPath))
            {
                key.SetValue("SystemGuid", "{" + guid.ToString().ToUpperInvariant() + "}");
                key.Flush();
            }
        }

        private static string Dmi(string name)
        {
            string path = "/sys/class/dmi/id/" + name;
            return File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
        }

        /// <summary>Suggests a better network, or withdraws a suggestion that no longer holds.</summary>
        private static void Review()
        {
            var better = _Wifi.FindBetter();
            if (better == _Wifi.Suggested || (better != null && _Wifi.Suggested != null && (string)better.Attribute("Ssid") == (string)_Wifi.Suggested.Attribute("Ssid")))
            {
                return;
            }

            var withdrawn = _Wifi.Suggested;
            _Wifi.Suggest(better);
            var shown = better ?? withdrawn;
            Raise("Suggestion", "AP", better != null, (string)shown.Attribute("Ssid"), WifiEnvironment.Describe(shown), WifiEnvironment.Describe(_Wifi.Network(_Wifi.Connected)));
        }

        private static void Raise(string category, string type, bool state, string data1, string data2, string data3)
        {
            string adapter = (string)Registry.LocalMachine.OpenSubKey(WifiEnvironment.KeyPath + "\\" + _Wifi.Guid).GetValue("AdapterDescription");
            string mac = (string)Registry.LocalMachine.OpenSubKey(WifiEnvironment.KeyPath + "\\" + _Wifi.Guid).GetValue("AdapterMac");
            var serializer = new JavaScriptSerializer();
            string evt = serializer.Serialize(new Dictionary<string, object>
            {
                { "evtNamespace", "ExpressConnect" }, { "evtCategory", category }, { "evtType", type },
                { "evtTimestamp", DateTime.UtcNow.ToString("o") }, { "evtState", state },
                { "evtData1", data1 }, { "evtData2", data2 }, { "evtData3", data3 }, { "evtData4", mac }, { "evtData5", adapter },
            });
            Console.WriteLine("event: " + evt);
            foreach (Socket subscriber in _Subscribers.ToArray())
            {
                if (!Send(subscriber, evt))
                {
                    _Subscribers.Remove(subscriber);
                }
            }
        }

        private static void Listen(string pipe, Action<Socket> serve)
        {
            string folder = Environment.GetEnvironmentVariable("TMPDIR");
            string path = Path.Combine(string.IsNullOrEmpty(folder) ? "/tmp" : folder, pipe);
            File.Delete(path);
            Socket listener = new Socket(AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
            listener.Bind(new UnixSocketEndPoint(path));
            listener.Listen(16);
            new Thread(() =>
            {
                while (true)
                {
                    Socket client = listener.Accept();
                    new Thread(() => serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private static void Subscribe(Socket client)
        {
            string request = Receive(client);
            if (request == null)
            {
                return;
            }

            string refusal = Refusal(new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(request));
            lock (_Lock)
            {
                Send(client, refusal ?? "{\"status\":\"ok\"}");
                if (refusal == null)
                {
                    _Subscribers.Add(client);
                }
            }
        }

        private static void Serve(Socket client)
        {
            string request;
            while ((request = Receive(client)) != null)
            {
                string answer;
                lock (_Lock)
                {
                    try
                    {
                        answer = Execute(new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(request));
                    }
                    catch (Exception e)
                    {
                        answer = "{\"status\":\"error\",\"reason\":\"" + e.Message.Replace("\"", "'") + "\"}";
                    }
                }

                if (!Send(client, answer))
                {
                    break;
                }
            }

            client.Close();
        }

        private static string Refusal(Dictionary<string, object> command)
        {
            return command.TryGetValue("art", out object art) && !string.IsNullOrEmpty(art as string) ? null : "{\"status\":\"error\",\"code\":100}";
        }

        private static string Execute(Dictionary<string, object> command)
        {
            string refusal = Refusal(command);
            if (refusal != null)
            {
                return refusal;
            }

            string cmd = (string)command["cmd"];
            command.TryGetValue("name", out object name);
            command.TryGetValue("value", out object value);
            string adapterKey = WifiEnvironment.KeyPath + "\\" + (command.TryGetValue("guid", out object guid) && !string.IsNullOrEmpty(guid as string) ? (string)guid : _Wifi.Guid);
            switch (cmd)
            {
                case "ClientDir":
                case "AppLog":
                    return "{\"status\":\"ok\",\"log\":\"\"}";
                case "WriteRegDW":
                    return Write(adapterKey, (string)name, Convert.ToInt32(value));
                case "WriteRegString":
                    return Write(adapterKey, (string)name, (string)value);
                case "MiscCommand":
                    if ((string)name == "Diag1")
                    {
                        return "{\"status\":\"ok\",\"diag\":" + _Wifi.Diagnose() + "}";
                    }

                    return Write(WifiEnvironment.KeyPath, (string)name, Convert.ToInt32(value));
                case "LBCommand":
                    return (string)name == "SetLBWeightMode" || (string)name == "SetLBPaused"
                        ? Write(WifiEnvironment.KeyPath, ((string)name).Substring(3), Convert.ToInt32(value))
                        : Write(WifiEnvironment.KeyPath, "LBEnabled", (string)name == "EnableLBEngine" ? 1 : 0);
                case "UICommand":
                    if ((string)name == "AcceptAPSuggestion" && Convert.ToInt32(value) == 1 && _Wifi.Suggested != null)
                    {
                        return Connect((string)_Wifi.Suggested.Attribute("Ssid"));
                    }

                    if ((string)name == "GetAPsForNetwork")
                    {
                        var network = _Wifi.Network((string)value);
                        return "{\"status\":\"ok\",\"bssids\":[" + (network == null ? string.Empty : "\"" + (string)network.Attribute("Bssid") + "\"") + "]}";
                    }

                    return "{\"status\":\"ok\"}";
                case "ConnectAP":
                    return Connect((string)command["ssid"]);
                default:
                    return "{\"status\":\"error\",\"reason\":\"unknown command\"}";
            }
        }

        private static string Connect(string ssid)
        {
            if (_Wifi.Network(ssid) == null)
            {
                return "{\"status\":\"error\"}";
            }

            string previous = WifiEnvironment.Describe(_Wifi.Network(_Wifi.Connected));
            _Wifi.Connected = ssid;
            _Wifi.Publish(false);
            Raise("ConnectionChange", "ExternalConnect", true, WifiEnvironment.Describe(_Wifi.Network(ssid)), previous, string.Empty);
            Review();
            return "{\"status\":\"ok\"}";
        }

        private static string Write(string keyPath, string name, object value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                key.SetValue(name, value);
                key.Flush();
            }

            return "{\"status\":\"ok\"}";
        }

        private static string Receive(Socket client)
        {
            byte[] length = Read(client, 4);
            byte[] body = length == null ? null : Read(client, BitConverter.ToInt32(length, 0));
            return body == null ? null : Encoding.Unicode.GetString(body).TrimEnd('\0');
        }

        private static byte[] Read(Socket client, int size)
        {
            byte[] buffer = new byte[size];
            for (int done = 0; done < size;)
            {
                int n;
                try
                {
                    n = client.Receive(buffer, done, size - done, SocketFlags.None);
                }
                catch (SocketException)
                {
                    return null;
                }

                if (n <= 0)
                {
                    return null;
                }

                done += n;
            }

            return buffer;
        }

        private static bool Send(Socket client, string message)
        {
            byte[] body = Encoding.Unicode.GetBytes(message + "\0");
            try
            {
                client.Send(BitConverter.GetBytes(body.Length));
                client.Send(body);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
