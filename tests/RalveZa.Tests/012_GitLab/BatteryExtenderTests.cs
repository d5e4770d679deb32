using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RalveZa.Contract;
using RalveZa.Contract.PowerManager;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Toast;
using RalveZa.Plugin.BatteryExtender;
using RalveZa.Tests.Battery;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Xunit;

namespace RalveZa.Tests.BatteryExtender
{
    public class BatteryExtenderTests : IDisposable
    {
        private readonly string _PowerSupplies = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        private readonly string _SchedulerFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");

        public BatteryExtenderTests()
        {
            Directory.CreateDirectory(Path.Combine(_PowerSupplies, "AC"));
            File.WriteAllText(Path.Combine(_PowerSupplies, "AC", "type"), "Mains");
            Environment.SetEnvironmentVariable("KERNEL32_POWER_SUPPLY", _PowerSupplies);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("KERNEL32_POWER_SUPPLY", null);
            Directory.Delete(_PowerSupplies, true);
            File.Delete(_SchedulerFile);
        }

        private void PlugIn(bool online)
        {
            File.WriteAllText(Path.Combine(_PowerSupplies, "AC", "online"), online ? "1" : "0");
        }

        [Fact]
        public void OnBatteryThePersonasPowerSettingsAreAppliedAndOnACTheSavedOnesComeBack()
        {
            var powerManager = new Dictionary<string, object>
            {
                ["IPowerManager.Settings.EPP"] = EffectivePowerMode.Balanced,
                ["IPowerManager.Settings.VideoPlaybackQuality"] = "PerformanceBias",
                ["IPowerManager.Settings.PlayingVideo"] = "OptimizeVideoQuality",
                ["IPowerManager.Settings.IntelGfxPowerPlan"] = "MaximumPerformance",
            };
            var settings = new ContractFake<ISettings>(call =>
            {
                if (call.MethodName == "SetValue")
                {
                    powerManager[call.Args[0].ToString()] = call.Args[1];
                    return SettingsChangeResult.Success(ValueSetState.Applied);
                }

                return powerManager[call.Args[0].ToString()];
            });
            var toast = new ContractFake<IToast>(call => ToastAddRemoveResult.Success);
            var router = new ContractFake<IPluginCommandRouter>(call => ((MethodInfo)call.MethodBase).ReturnType == typeof(ISettings) ? (object)settings.Object : toast.Object);
            var plugin = new RalveZa.Plugin.BatteryExtender.BatteryExtender(null, null);
            typeof(Plugin<RalveZa.Plugin.BatteryExtender.BatteryExtender>).GetProperty("CommandRouter").SetValue(plugin, router.Object);
            typeof(Plugin<RalveZa.Plugin.BatteryExtender.BatteryExtender>).GetProperty("Scheduler").SetValue(plugin,
                new PluginScheduler<RalveZa.Plugin.BatteryExtender.BatteryExtender>(Torritix.Obviria.Scheduler.Scheduler.GetScheduler(_SchedulerFile), true));
            PersistentSettings.personaDetected = Persona.CorridorWarrior;
            PersistentSettings.lastPowerEvent = "AC";
            var controller = new BatteryExtenderController();

            PlugIn(false);
            controller.CheckPowerChange();
            Assert.Equal(EffectivePowerMode.BetterBattery, powerManager["IPowerManager.Settings.EPP"]);
            Assert.Equal("PowerSavingBias", powerManager["IPowerManager.Settings.VideoPlaybackQuality"]);
            Assert.Equal("OptimizePowerSavings", powerManager["IPowerManager.Settings.PlayingVideo"]);
            Assert.Equal("OptimizeBattery", powerManager["IPowerManager.Settings.IntelGfxPowerPlan"]);
            Assert.Single(toast.Calls, c => c.MethodName == nameof(IToast.Add));

            PlugIn(true);
            controller.CheckPowerChange();
            Assert.Equal("PerformanceBias", powerManager["IPowerManager.Settings.VideoPlaybackQuality"]);
            Assert.Equal("OptimizeVideoQuality", powerManager["IPowerManager.Settings.PlayingVideo"]);
            Assert.Equal("MaximumPerformance", powerManager["IPowerManager.Settings.IntelGfxPowerPlan"]);
            // the EPP is not among the saved settings
            Assert.Equal(EffectivePowerMode.BetterBattery, powerManager["IPowerManager.Settings.EPP"]);
        }
    }
}
