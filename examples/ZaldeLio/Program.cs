using System;
using System.Collections.Generic;
using System.Threading;
using ZaldeLio;

namespace ZaldeLio.Example
{
    /// <summary>
    /// Creates the bandwidth-control service client through PrivoTiaFactory, lists the networks, interfaces and categories,
    /// sets one process rule, lists the rules the server then holds and shuts down.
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
                    Console.WriteLine($"  {network.ID} {network.Name} ({network.DisplayName}), gateway {network.MACAddress}, connected {network.Connected}, " +
                        $"IPv4 {network.IPV4Address}, IPv6 {network.IPV6Address}, {network.BandwidthDown} bit/s");
                }
                List<INetworkInterfaceInfo> adapters = service.NetworkManager.GetNetworkInterfaceInfoList();
                Console.WriteLine($"Interfaces: {adapters.Count}");
                foreach (INetworkInterfaceInfo adapter in adapters)
                {
                    if (service.NetworkManager.GetNetworkInterfaceDetails(adapter.MACAddress, out INetworkInterfaceInfoDetailed details))
                    {
                        Console.WriteLine($"  {adapter.MACAddress}: {details.Name}, ID {details.ID}, network {details.NetworkInfoID}, " +
                            $"{details.NetworkInterfaceType.InterfaceType}, connected {details.Connected}, IPv4 {details.IPV4Address}/{details.SubnetMask}, " +
                            $"gateway {details.DefaultGateway}, IPv6 {details.IPV6Address}, {details.LinkSpeedDown} Mbit/s");
                    }
                }
                service.CategoriesManager.GetCategoryList(out List<ICategoryInfo> categories);
                Console.WriteLine($"Categories: {categories.Count}");
                foreach (ICategoryInfo category in categories)
                {
                    Console.WriteLine($"  {category.Name}: priority {category.Priority}, hidden {category.Hidden}, pinned {category.Pinned}");
                }

                IProcessDomainInfo rule = ProcessDomainInfoFactory.CreateProcessDomainInfo(process, "Gaming", ProcessDomainType.eProcess);
                rule.Priority = 1;
                rule.BandwidthLimitUp = 5000;
                rule.BandwidthLimitDown = 20000;
                Console.WriteLine($"UpdateRule {process}: {service.RulesManager.UpdateRule(rule)}");

                service.RulesManager.GetProcessDomainlist(false, out List<IProcessDomainInfo> rules);
                Console.WriteLine($"Rules: {rules.Count}");
                foreach (IProcessDomainInfo held in rules)
                {
                    Console.WriteLine($"  {held.Name} ({held.Type}): category {held.Category}, priority {held.Priority}, up {held.BandwidthLimitUp}, " +
                        $"down {held.BandwidthLimitDown}, hidden {held.Hidden}, pinned {held.Pinned}");
                }

                service.Shutdown();
                Console.WriteLine("Shutdown");
            }
            return 0;
        }
    }
}
