using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading;
using ZaldeLio;

namespace ZaldeLio.Example
{
    /// <summary>
    /// Creates the bandwidth-control service client through PrivoTiaFactory, lists the networks, sets one process rule,
    /// prints what the server then holds and shuts down.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string process = args.Length > 0 ? args[0] : "steam.exe";

            // The server's stand-in runs in this process, so this process holds the mutex the service holds while it runs.
            using (new Mutex(true, "Global\\ExpressConnectNetworkService"))
            {
                IPrivoTia service = PrivoTiaFactory.CreateService();
                bool initialized = service.Initialize();
                service.GetVersion(out int major, out int minor);
                Console.WriteLine($"Initialize: {initialized}, connected: {service.ServiceConnected()}, API version {major}.{minor}, mismatch: {service.ServiceVersionMismatch()}");
                if (!initialized)
                {
                    service.Shutdown();
                    return 1;
                }

                List<INetworkInfo> networks = service.NetworkManager.GetNetworkInfoList();
                Console.WriteLine($"Networks: {networks.Count}");
                foreach (INetworkInfo network in networks)
                {
                    Console.WriteLine($"  {network.ID} {network.Name} ({network.DisplayName})");
                }
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    string mac = BitConverter.ToString(adapter.GetPhysicalAddress().GetAddressBytes());
                    if (adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                        service.NetworkManager.GetNetworkInterfaceDetails(mac, out INetworkInterfaceInfoDetailed details))
                    {
                        Console.WriteLine($"  Interface {mac}: {details.Name}, ID {details.ID}, network {details.NetworkInfoID}, " +
                            $"{details.NetworkInterfaceType.InterfaceType}, connected {details.Connected}, IPv4 {details.IPV4Address}/{details.SubnetMask}, " +
                            $"gateway {details.DefaultGateway}, IPv6 {details.IPV6Address}, {details.LinkSpeedDown} Mbit/s");
                    }
                }

                IProcessDomainInfo rule = ProcessDomainInfoFactory.CreateProcessDomainInfo(process, "Gaming", ProcessDomainType.eProcess);
                rule.Priority = 1;
                rule.BandwidthLimitUp = 5000;
                rule.BandwidthLimitDown = 20000;
                Console.WriteLine($"UpdateRule {process}: {service.RulesManager.UpdateRule(rule)}");

                var rules = (MibeNo.IRulesManager)((MibeNo.IFactoryManager)new MibeNo.BandwidthControlManagerClass().GetFactoryManager()).GetRulesManager();
                rules.GetProcessRule(process, out string category, out bool hidden, out bool pinned, out int priority, out int up, out int down);
                Console.WriteLine($"Server holds {process}: category {category}, priority {priority}, up {up}, down {down}, hidden {hidden}, pinned {pinned}");

                service.Shutdown();
                Console.WriteLine("Shutdown");
            }
            return 0;
        }
    }
}
