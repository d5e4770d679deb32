using System;
using System.IO;
using RalveZa.Plugin.DiscreteGraphicsPlugin;
using RalveZa.Plugin.DiscreteGraphicsPlugin.ATI;
using RalveZa.Plugin.DiscreteGraphicsPlugin.Nvidia;
using Xunit;

namespace RalveZa.Tests.DiscreteGraphicsPlugin
{
    public class KnobTests : IDisposable
    {
        private readonly string _NvidiaState = Path.GetTempFileName();

        private readonly string _AtiState = Path.GetTempFileName();

        public KnobTests()
        {
            Environment.SetEnvironmentVariable("NVIDIA_WRAPPER_STATE", _NvidiaState);
            Environment.SetEnvironmentVariable("ATI_WRAPPER_STATE", _AtiState);
        }

        public void Dispose()
        {
            File.Delete(_NvidiaState);
            File.Delete(_AtiState);
        }

        [Fact]
        public void NvidiaVSyncNeverSetReadsTheDriverDefaultWhichIsThenStored()
        {
            var wrapper = new NvidiaSdkWrapper();
            Assert.True(wrapper.Initialize());
            var knob = new NvidiaKnob(KnobType.VSync, 0, wrapper);

            Assert.Equal("DEFAULT", knob.GetValue());
            Assert.Contains("vsync=1620202130", File.ReadAllText(_NvidiaState));
            Assert.True(knob.SetValue("on"));
            Assert.Contains("vsync=1199655232", File.ReadAllText(_NvidiaState));
            Assert.Equal("ON", knob.GetValue());
            wrapper.UnInitialize();
        }

        [Fact]
        public void NvidiaPerfModeTakesOnlyItsSupportedValues()
        {
            var wrapper = new NvidiaSdkWrapper();
            Assert.True(wrapper.Initialize());
            var knob = new NvidiaKnob(KnobType.PerfMode, 0, wrapper);

            Assert.False(knob.SetValue("OFF"));
            Assert.Equal("DEFAULT", knob.GetValue());
            Assert.True(knob.SetValue("ON"));
            Assert.Contains("perfmode=1", File.ReadAllText(_NvidiaState));
            Assert.Equal("ON", knob.GetValue());
            wrapper.UnInitialize();
        }

        [Fact]
        public void AtiVSyncIsSetOnItsOwnAdapter()
        {
            File.WriteAllText(_AtiState, "adapters=2\n");
            var manager = new DiscreteGraphicManager();
            Assert.True(manager.Initialize());
            var knob = Assert.Single(manager.GetDiscreteGraphic(1).GetKnobSettings());

            Assert.Equal("Settings.AtiVSync", knob.GetName());
            Assert.True(knob.SetValue("OFF"));
            Assert.Contains("vsync0=1\nvsync1=0", File.ReadAllText(_AtiState));
            Assert.Equal("OFF", knob.GetValue());
            manager.UnInitialize();
        }

        [Fact]
        public void NoGraphicCardFailsTheManager()
        {
            File.WriteAllText(_NvidiaState, "adapters=0\n");

            Assert.False(new DiscreteGraphicManager().Initialize());
        }
    }
}
