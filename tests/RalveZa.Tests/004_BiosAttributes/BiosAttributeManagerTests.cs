using System;
using System.IO;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.BiosAttributes;
using RalveZa.Plugin.BiosAttributes.DataModel;
using Xunit;

namespace RalveZa.Tests.BiosAttributes
{
    /// <summary>
    /// BiosAttributeManager over 022's BiosIntfAgent and the BIOS interface stand-in, with a BIOS setup of the test's own.
    /// </summary>
    public class BiosAttributeManagerTests : IDisposable
    {
        private readonly string _State = Path.GetTempFileName();

        private string Bios(params string[] lines)
        {
            File.WriteAllLines(_State, lines);
            Environment.SetEnvironmentVariable("BIOSINTF_STATE", _State);
            return _State;
        }

        public void Dispose()
        {
            File.Delete(_State);
        }

        [Fact]
        public void ATokenPairSettingIsWrittenThroughItsTokenAndWaitsForAReboot()
        {
            Bios("setting TurboBoost Enabled", "token 0x01EB TurboBoost=Enabled", "token 0x01EA TurboBoost=Disabled");

            Assert.True(BiosAttributeManager.IsBiosAttributeSupported(BiosAttributeName.TurboBoost));
            var result = Assert.IsType<SuccessChangeResult>(BiosAttributeManager.SetBiosAttribute(BiosAttributeName.TurboBoost, "Disabled"));

            Assert.Equal(ValueSetState.Reboot, result.State);
            Assert.Contains("setting TurboBoost Disabled", File.ReadAllText(_State));
            Assert.Equal("Disabled", BiosAttributeManager.GetBiosAttribute(BiosAttributeName.TurboBoost));
        }

        [Fact]
        public void CameraVisionSensingIsABiosAttributeAppliedByName()
        {
            Bios("setting CamVisionSen Enabled");

            var result = Assert.IsType<SuccessChangeResult>(BiosAttributeManager.SetBiosAttribute(BiosAttributeName.CameraVisionSensing, "Disabled"));

            Assert.Equal(ValueSetState.Applied, result.State);
            Assert.Equal("Disabled", BiosAttributeManager.GetBiosAttribute(BiosAttributeName.CameraVisionSensing));
        }

        [Fact]
        public void ATokenTheBiosLacksIsNotSupportedAndCannotBeSet()
        {
            Bios("setting NUMA Disabled");

            Assert.False(BiosAttributeManager.IsBiosAttributeSupported(BiosAttributeName.NUMA));
            var result = Assert.IsType<FailResult>(BiosAttributeManager.SetBiosAttribute(BiosAttributeName.NUMA, "Enabled"));
            Assert.Equal(FailCode.BiosAttributesOperationFailed, result.Code);
        }

        [Fact]
        public void WithoutTheCpuCoreTokenTheLegacyPerCountTokensGiveTheValuesAndTakeTheSetting()
        {
            Bios("setting CpuCores All", "token 0x026E CpuCores=All", "token 0x0233 CpuCores=1", "token 0x0232 CpuCores=2",
                "token 0x0231 CpuCores=4");

            Assert.True(BiosAttributeManager.IsBiosAttributeSupported(BiosAttributeName.CpuCore));
            Assert.Equal(new[] { "1", "2", "4", "CoresAll" }, BiosAttributeManager.SupportedCpuCoreValues);

            BiosAttributeManager.SetBiosAttribute(BiosAttributeName.CpuCore, "2");
            Assert.Contains("setting CpuCores 2", File.ReadAllText(_State));
            BiosAttributeManager.SetBiosAttribute(BiosAttributeName.CpuCore, "3");
            Assert.Contains("setting CpuCores All", File.ReadAllText(_State));

            // limited again, then all cores by name
            BiosAttributeManager.SetBiosAttribute(BiosAttributeName.CpuCore, "2");
            Assert.Equal("2", BiosAttributeManager.GetBiosAttribute(BiosAttributeName.CpuCore));
            BiosAttributeManager.SetBiosAttribute(BiosAttributeName.CpuCore, "CoresAll");
            Assert.Contains("setting CpuCores All", File.ReadAllText(_State));
        }
    }
}
