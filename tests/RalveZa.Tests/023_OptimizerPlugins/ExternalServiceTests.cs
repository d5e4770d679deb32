using System;
using System.IO;
using MaxxAudioPro;
using Microsoft.Win32;
using RalveZa.Contract;
using RalveZa.Contract.Common;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.Audio.Manager;
using Xunit;

namespace RalveZa.Tests.OptimizerPlugins
{
    [Collection("WavesFX")]
    public class ExternalServiceTests : IDisposable
    {
        private const string WAVES_GENERAL_KEY = @"Software\Waves Audio\MaxxAudio\General";

        private readonly string _State = Path.GetTempFileName();

        private readonly string _Services = Path.GetTempFileName();

        public ExternalServiceTests()
        {
            Environment.SetEnvironmentVariable("WAVESFX_STATE", _State);
            Environment.SetEnvironmentVariable("SCM_DATABASE", _Services);
            File.WriteAllText(_Services, "<Services />");
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(WAVES_GENERAL_KEY, false);
            File.Delete(_State);
            File.Delete(_Services);
            Environment.SetEnvironmentVariable("SCM_DATABASE", null);
        }

        private void InstallDriver(long optionsEx)
        {
            File.WriteAllText(_Services, "<Services><Service Name=\"WavesSysSvc\" /></Services>");

            using (RegistryKey general = Registry.LocalMachine.CreateSubKey(WAVES_GENERAL_KEY))
            {
                general.SetValue("MaxxAudioOptionsEx", optionsEx, RegistryValueKind.QWord);
            }
        }

        [Fact]
        public void SettingsReachTheirDriverParameters()
        {
            InstallDriver(1L << 39);
            var service = new ExternalService();
            Assert.True(service.Initialize());

            Assert.True(service.SetSettingValue("Audio3D", true).IsSucceeded());
            Assert.True(service.SetSettingValue("Environment", "RecordingStudio").IsSucceeded());
            Assert.True(service.SetSettingValue("JackNotification", false).IsSucceeded());
            string state = File.ReadAllText(_State);
            Assert.Contains((int)APIValueType.GlobalNXPower + "=1", state);
            Assert.Contains((int)APIValueType.GlobalVoiceProfile + "=3", state);
            Assert.Contains((int)APIValueType.DoNotShowJackSenseDialog + "=1", state);
            Assert.False(service.GetSettingValue<bool>("JackNotification"));
            var refused = Assert.IsType<FailResult>(service.SetSettingValue("Environment", "Office"));
            Assert.Equal(FailCode.AudioSetOperationFailed, refused.Code);
            service.Release();
        }

        [Fact]
        public void MissingDriverOrPlatformGivesItsDependencyFailure()
        {
            var service = new ExternalService();
            Assert.False(service.Initialize());
            Assert.True(service.IsDriverNotInstalled);
            Assert.Equal(PluginStateInfo.HardDependencyFailure(DependencyFailCode.AudioDriverNotFound), service.GetPluginStateInfo());

            InstallDriver(1L << 38);
            service = new ExternalService();
            Assert.False(service.Initialize());
            Assert.Equal(PluginStateInfo.SoftDependencyFailure(DependencyFailCode.AudioPlatformNotSupported), service.GetPluginStateInfo());
        }
    }
}
