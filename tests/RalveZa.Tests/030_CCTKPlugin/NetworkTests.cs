using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using ExpressConnectApi;
using Microsoft.Win32;
using NetworkPlugin.External;
using NetworkPlugin.Settings;
using RalveZa.Contract;
using RalveZa.Contract.Network;
using RalveZa.Contract.Toast;
using RalveZa.Tests.Battery;
using Torritix.Enterprise.Client.Framework;
using Xunit;

namespace RalveZa.Tests.Network
{
    public class NetworkTests
    {
        private static readonly NetworkPlugin.Network _Plugin = Activate();
        private static readonly List<ToastNotificationModel> _Toasts = new List<ToastNotificationModel>();

        /// <summary>
        /// The bandwidth-control COM server's stand-in beside the tests (libole32.so): once loaded, Mono's lookup of
        /// ole32.dll for `new BandwidthControlManager()` finds it, as the service finds it on its library path.
        /// </summary>
        [DllImport("ole32.dll")]
        private static extern int CoCreateInstance();

        /// <summary>
        /// Starts the ExpressConnect service's stand-in in this process and loads the bandwidth-control server's, then
        /// activates the plugin as the service does.
        /// </summary>
        private static NetworkPlugin.Network Activate()
        {
            Marshal.Prelink(typeof(NetworkTests).GetMethod(nameof(CoCreateInstance), BindingFlags.NonPublic | BindingFlags.Static));
            string folder = Path.GetDirectoryName(new Uri(typeof(NetworkTests).Assembly.CodeBase).LocalPath);
            string service = Path.GetFullPath(Path.Combine(folder, "..", "..", "out", "ExpressConnectService.exe"));
            string environment = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.Copy(Path.Combine(Path.GetDirectoryName(service), "ExpressConnect.xml"), environment);
            MethodInfo main = Assembly.LoadFrom(service).EntryPoint;
            new Thread(() => main.Invoke(null, new object[] { new[] { environment } })) { IsBackground = true }.Start();
            Thread.Sleep(2000);

            var toast = new ContractFake<IToast>(call =>
            {
                if (call.MethodName == nameof(IToast.Add))
                {
                    _Toasts.Add((ToastNotificationModel)call.InArgs[0]);
                }

                return ToastAddRemoveResult.Success;
            });
            var router = new ContractFake<IPluginCommandRouter>(call => toast.Object);
            var plugin = new NetworkPlugin.Network(null);
            typeof(Plugin<NetworkPlugin.Network>).GetProperty("CommandRouter").SetValue(plugin, router.Object);
            ((IManagedPlugin)plugin).OnActivatePlugin();
            return plugin;
        }

        private static ExternalService External => (ExternalService)typeof(NetworkPlugin.Network).GetField("_ExternalService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_Plugin);

        [Fact]
        public void TheTrafficPrioritySetIsTheOneGotAndABadOneIsRefused()
        {
            External.SetSettingValue("OptimizeTraffic", false);
            External.SetSettingValue("OptimizeTraffic", true);
            _Plugin.SetNetworkTrafficPriority(new List<TrafficType> { TrafficType.Streaming, TrafficType.Conference, TrafficType.Cloud });

            Assert.Equal(new[] { TrafficType.Streaming, TrafficType.Conference, TrafficType.Cloud }, _Plugin.GetNetworkTrafficPriority().ToArray());
            Assert.Equal(FailCode.ValueOutOfRange, Assert.Throws<PluginSettingException>(() => _Plugin.SetNetworkTrafficPriority(new List<TrafficType> { TrafficType.Cloud, TrafficType.Streaming })).GetFailCode());
            Assert.Throws<PluginSettingException>(() => _Plugin.SetNetworkTrafficPriorityStringArray(new[] { "Gaming", "Cloud", "Streaming" }));
            Assert.Equal(new[] { TrafficType.Streaming, TrafficType.Conference, TrafficType.Cloud }, _Plugin.GetNetworkTrafficPriority().ToArray());
        }

        [Fact]
        public void OptimizeTrafficOffTurnsTheServicesBandwidthManagerOffAndFreezesThePriority()
        {
            External.SetSettingValue("OptimizeTraffic", true);
            External.SetSettingValue("OptimizeTraffic", false);
            try
            {
                Assert.Equal(0, Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CalviVel\ExpressConnect").GetValue("DBWMEnable"));
                Assert.False(External.GetSettingValue<bool>("OptimizeTraffic"));
                Assert.Equal(FailCode.NetworkCannotChangeTrafficPriority, Assert.Throws<PluginSettingException>(() => _Plugin.SetNetworkTrafficPriority(new List<TrafficType> { TrafficType.Cloud })).GetFailCode());
            }
            finally
            {
                External.SetSettingValue("OptimizeTraffic", true);
            }
        }

        [Fact]
        public void ReportBWCListsTheServersNetworks()
        {
            string[] report = External.GetSettingValue<string>("ReportBWC").Split('\n');

            Assert.Equal("Network Info:", report[1]);
            Assert.All(report.Skip(2).Where(line => line != ""), line => Assert.Matches(@"^ID = \d+, Name = \S+, Gateway = \S*, connected = True, BW UP = \d+, BW DOWN = \d+$", line));
        }

        [Fact]
        public void AnAPSuggestionOfTheServiceBecomesTheBetterNetworkToast()
        {
            Settings.EnableToasting.Value = true;
            _Plugin.OnExpressConnectNotification(new ExpressConnectEvent
            {
                evtNamespace = "ExpressConnect", evtCategory = "Suggestion", evtType = "AP", evtState = true, evtData1 = "Office-6E",
                evtData2 = "Score 140,A0:04:60:11:22:34,5,149,ax,Office-6E", evtData3 = "Score 120,A0:04:60:11:22:33,5,36,ac,Office", evtData4 = "", evtData5 = ""
            });

            ToastNotificationModel toast = _Toasts.Last();
            Assert.Equal("BetterScoringNetwork", toast.FriendlyName);
            Assert.Contains(toast.VisualChildren.OfType<ToastAdaptiveText>(), text => text.Text.StartsWith("'Office-6E' appears to be a better network connection"));
            Assert.Equal(new[] { "LaunchNetworkSettingPage", "CancelSuggested" }, toast.Buttons.Select(b => b.Id));
        }
    }
}
