using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using LorveVan;
using RalveZa.CommandRouter;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Extension;
using Torritix.Enterprise.Client.Framework.Notification;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract.Common;
using RalveZa.Contract.MemoryPerformance;
using RalveZa.Contract.Settings;
using Xunit;

namespace RalveZa.Tests.TorritixEnterpriseClientFramework
{
    /// <summary>
    /// The service's start as RalveZa.Service.Main does it, once per test run (PluginManager is static): the default
    /// AppConfig lists ISettings, whose plugin is loaded from Plugins\; the test plugin below is a bootstrap plugin.
    /// </summary>
    public sealed class ServiceFixture
    {
        public ServiceFixture()
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            Directory.CreateDirectory(Path.Combine(folder, "Plugins"));
            foreach (var plugin in new[] { "Settings.dll", "Toast.dll", "Toast.dll.config", "ClientAnnunciator.dll" })
            {
                File.Copy(Path.Combine(folder, "Torritix.Optimizer.Plugin." + plugin), Path.Combine(folder, "Plugins", "Torritix.Optimizer.Plugin." + plugin), true);
            }

            ConfigurationManager.Initialize();

            Agent = new AgentService(new AgentConfigWindows { ProductName = "RalveZa", ServiceName = "RalveZa.Tests", PluginWildcards = new string[0] });
            Agent.SetEventManager(new EventManager());
            Agent.SetScheduler(Torritix.Obviria.Scheduler.Scheduler.GetScheduler(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat")));
            foreach (var plugin in Agent.LoadPlugins<IAgentPlugin>(new[] { typeof(MemoryPerformancePlugin) }))
            {
                Agent.StartPlugin(plugin);
            }
            PluginManager.Initialize(Agent);
            Host = new CommandRouterHost(Agent);
            Host.Open();
        }

        public AgentService Agent { get; }

        /// <summary>The CommandRouter on its pipe, open for the whole run: Mono does not reopen a closed pipe name.</summary>
        public CommandRouterHost Host { get; }

        /// <summary>Loads a plugin as PluginManager loads those of Plugins\ (here from the tests' own copy of the assembly).</summary>
        public IAgentPlugin Load(Type pluginType, Type contractType)
        {
            var plugin = Agent.LoadPlugins<IAgentPlugin>(new[] { pluginType }).Single();
            Agent.StartPlugin(plugin);
            var map = (IDictionary)typeof(PluginManager).GetField("_ContractTypePluginInfoMap", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var info = Activator.CreateInstance(typeof(PluginManager).GetNestedType("PluginInfo", BindingFlags.NonPublic));
            info.GetType().GetProperty("ContractName").SetValue(info, contractType.Name);
            info.GetType().GetProperty("ManagedPlugin").SetValue(info, plugin);
            map[contractType] = info;
            return plugin;
        }
    }

    [CollectionDefinition(nameof(ServiceFixture))]
    public sealed class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }

    /// <summary>
    /// A plugin with the settings "Level", "Enabled", the read-only "Boost" and "Mode", kept in memory. Only the lock test
    /// changes "Mode": 037 keeps a lock in a file written a second later and read again when the plugin is reactivated.
    /// </summary>
    [PluginInfo(Name = "MemoryPerformance", Version = "1.0", Id = "0D7B1E52-3C1E-4F0B-9A57-8B1F2A6C4E10")]
    public sealed class MemoryPerformancePlugin : Plugin<MemoryPerformancePlugin>, IMemoryPerformance
    {
        private static object _Level = "Low";
        private static object _Enabled = true;

        public MemoryPerformancePlugin(IAgent agent) : base(agent)
        {
        }

        /// <summary>Its next activation asks to be reset, as BatteryExtender and DynamicCharge do once they recover from a failure.</summary>
        public static bool AsksForReset { get; set; }

        protected override void OnActivate()
        {
            if (AsksForReset)
            {
                AsksForReset = false;
                PluginStateInfo = PluginStateInfo.ResetRequested;
            }
        }

        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[]
            {
                new ProxySettingsHandler(new[]
                {
                    new ProxySettingsItem(new SettingsName("Level"), value => _Level = value, () => _Level, new SettingsMetadata("Level", new[] { "Low", "High" }, false, false, false)),
                    new ProxySettingsItem(new SettingsName("Enabled"), value => _Enabled = Convert.ToBoolean(value), () => _Enabled, new SettingsMetadata("Enabled", new[] { "True", "False" }, false, false, false)),
                    new ProxySettingsItem(new SettingsName("Boost"), value => { }, () => true, new SettingsMetadata("Boost", new[] { "True", "False" }, true, false, false)),
                    new ProxySettingsItem(new SettingsName("Mode"), value => { }, () => "Auto", new SettingsMetadata("Mode", new[] { "Auto" }, false, false, false))
                })
            };
        }
    }
}
