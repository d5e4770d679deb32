using System;
using System.Collections;
using System.Reflection;
using Torritix.Enterprise.Client.Framework;
using Router = RalveZa.CommandRouter.CommandRouter;
using RalveZa.Contract;
using RalveZa.Contract.Common;
using RalveZa.Contract.MemoryPerformance;
using RalveZa.Contract.Settings;
using Xunit;

namespace RalveZa.Tests.TorritixEnterpriseClientFramework
{
    [Collection(nameof(ServiceFixture))]
    public class PluginManagerTests
    {
        private readonly ServiceFixture _Fixture;

        public PluginManagerTests(ServiceFixture fixture)
        {
            _Fixture = fixture;
        }

        [Fact]
        public void PluginFromPluginsFolderIsActivatedByARoutedCallAndDeactivatedWhenIdle()
        {
            var settings = (IManagedPlugin)_Fixture.Agent.FindPluginByType(typeof(ISettings));

            new Router(_Fixture.Agent, true).Execute(new ClientInfo("do-cli", new Version(1, 0)), nameof(ISettings), "GetItemList");
            Assert.Equal(PluginState.Active, settings.PluginStateInfo.State);

            IdleTimerTick(idleFor: TimeSpan.FromMinutes(11));
            Assert.Equal(PluginState.Ready, settings.PluginStateInfo.State);

            IdleTimerTick(idleFor: TimeSpan.FromMinutes(16));
            Assert.Equal(PluginState.Ready, settings.PluginStateInfo.State);
        }

        [Fact]
        public void APluginThatAsksToBeResetIsActivatedAgainByTheNextRequestOrTheStateTimer()
        {
            var plugin = (IManagedPlugin)_Fixture.Agent.FindPluginByType(typeof(IMemoryPerformance));

            foreach (var reset in new Action[] { () => PluginManager.ActivatePlugin(typeof(IMemoryPerformance)), () => IdleTimerTick(TimeSpan.Zero) })
            {
                plugin.OnDeactivatePlugin();
                MemoryPerformancePlugin.AsksForReset = true;
                Assert.False(PluginManager.TryActivatePlugin(typeof(IMemoryPerformance), out _));
                Assert.Equal(PluginState.ResetRequested, plugin.PluginStateInfo.State);

                reset();
                Assert.Equal(PluginState.Active, plugin.PluginStateInfo.State);
            }
        }

        private static void IdleTimerTick(TimeSpan idleFor)
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Static;
            var map = (IDictionary)typeof(PluginManager).GetField("_ContractTypePluginInfoMap", flags).GetValue(null);
            var pluginInfo = map[typeof(ISettings)];
            pluginInfo.GetType().GetProperty("LastRequestTimestamp").SetValue(pluginInfo, DateTime.UtcNow - idleFor);
            typeof(PluginManager).GetMethod("UpdatePluginStateTimer_Elapsed", flags).Invoke(null, new object[] { null });
        }
    }
}
