using System;
using System.IO;
using System.Linq;
using RalveZa.Contract;
using RalveZa.Contract.PowerManager;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.PowerManager;
using RalveZa.Plugin.PowerManager.Power;
using Torritix.Enterprise.Client.Framework.Settings;
using Xunit;

namespace RalveZa.Tests.PowerManager
{
    /// <summary>BIOSINTF_STATE and POWRPROF_STATE are process-wide: these tests run alone.</summary>
    [CollectionDefinition(nameof(PowerManagerCollection), DisableParallelization = true)]
    public sealed class PowerManagerCollection
    {
    }

    /// <summary>
    /// The PowerManager plugin's settings (its ProxySettingsHandler table) over the stand-ins: powrprof and kernel32,
    /// WMI and WinRT for Bluetooth, Mono's registry for location, the BIOS interface for the thermal table.
    /// </summary>
    [Collection(nameof(PowerManagerCollection))]
    public sealed class PowerManagerSettingsTests : IDisposable
    {
        private static readonly string _Power = Path.Combine(Path.GetTempPath(), "PowerManagerTests.powrprof.state");
        private static readonly string _Bios = Path.Combine(Path.GetTempPath(), "PowerManagerTests.BIOSIntf.state");

        private sealed class NoWaitBluetooth : Bluetooth
        {
            internal static void NoWait() => _WaitInMilliSec = 0;
        }

        public PowerManagerSettingsTests()
        {
            File.Delete(_Power);
            File.WriteAllLines(_Bios, new[] { "setting ThermalTablesSupported 0x0F", "setting ThermalTable 1" });
            Environment.SetEnvironmentVariable("POWRPROF_STATE", _Power);
            Environment.SetEnvironmentVariable("BIOSINTF_STATE", _Bios);
            NoWaitBluetooth.NoWait();
        }

        public void Dispose()
        {
            File.Delete(_Power);
            File.Delete(_Bios);
        }

        private static ProxySettingsItem Item(string name) => ProxySettings.ItemArray.Single(i => i.Name.ToString() == name);

        [Theory]
        [InlineData("Settings.EPP", EffectivePowerMode.BetterBattery)]
        [InlineData("Settings.PlayingVideo", "OptimizePowerSavings")]
        [InlineData("Settings.VideoPlaybackQuality", "PerformanceBias")]
        [InlineData("Settings.IntelGfxPowerPlan", "OptimizePerformance")]
        [InlineData("Settings.PowerPlan", "High performance")]
        [InlineData("Settings.Bluetooth", false)]
        [InlineData("Settings.Bluetooth", true)]
        [InlineData("Settings.Location", "Disabled")]
        [InlineData("Settings.Location", "Enabled")]
        [InlineData("Settings.USTT", "Quiet")]
        public void ASettingSetIsWhatTheNextGetReads(string name, object value)
        {
            Assert.IsType<SuccessChangeResult>(Item(name).SetValue(value));

            Assert.Equal(value, Item(name).GetValue());
        }

        [Fact]
        public void TheThermalModesOfferedAreThoseTheBiosOffers()
        {
            Assert.Equal(new[] { "Balanced", "Cool", "Quiet", "Ultra" }, Item("Settings.USTT").Metadata.SupportedValues);
        }

        [Fact]
        public void BatterySaverIsEnabledByItsChargeTriggerAndDisabledByClearingIt()
        {
            Item("Settings.BatterySaver").SetValue(new BatterySaverState { Enabled = true, BatteryChargeTrigger = 30 });
            var enabled = (BatterySaverState)Item("Settings.BatterySaver").GetValue();
            Item("Settings.BatterySaver").SetValue(new BatterySaverState { Enabled = false, BatteryChargeTrigger = 30 });
            var disabled = (BatterySaverState)Item("Settings.BatterySaver").GetValue();

            Assert.True(enabled.Enabled);
            Assert.Equal(30u, enabled.BatteryChargeTrigger);
            Assert.False(disabled.Enabled);
            Assert.Equal(0u, disabled.BatteryChargeTrigger);
        }

        [Fact]
        public void AnUnknownPowerPlanIsRefusedWithItsName()
        {
            var result = Assert.IsType<FailResult>(Item("Settings.PowerPlan").SetValue("Turbo"));

            Assert.Contains("\"Turbo\" not found", result.Reason.Invariant);
            Assert.Equal("Balanced", Item("Settings.PowerPlan").GetValue());
        }

        [Fact]
        public void AModeTheHostRefusesFailsTheSetting()
        {
            Assert.Throws<InvalidOperationException>(() => Item("Settings.EPP").SetValue(EffectivePowerMode.Balanced));
            Assert.Throws<InvalidOperationException>(() => Item("Settings.USTT").SetValue("Battery"));
            Assert.Equal("Balanced", Item("Settings.USTT").GetValue());
        }

        /// <summary>The overlay each mode applies, as the overlay scheme the host keeps.</summary>
        [Theory]
        [InlineData(EffectivePowerMode.BestBatteryLife, "961cc777-2547-4f9d-8174-7d86181b8a7a", EffectivePowerMode.BestBatteryLife)]
        [InlineData(EffectivePowerMode.BetterBattery, "3af9b8d9-7c97-431d-ad78-34a8bfea439f", EffectivePowerMode.BetterBattery)]
        [InlineData(EffectivePowerMode.BetterPerformance, "00000000-0000-0000-0000-000000000000", EffectivePowerMode.BetterPerformance)]
        [InlineData(EffectivePowerMode.BestPerformance, "ded574b5-45a0-4f42-8737-46345c09c238", EffectivePowerMode.BestPerformance)]
        public void EachModeAppliesItsOverlay(EffectivePowerMode mode, string overlay, EffectivePowerMode effective)
        {
            var power = new Power();

            Assert.True(power.SetEPP(mode));

            Assert.Contains("overlay " + overlay, File.ReadAllLines(_Power));
            Assert.Equal(effective, power.GetEPP().Result);
        }
    }
}
