using System;
using System.IO;
using MaxxAudioAPOShellFactory.Controller;
using MaxxAudioPro;
using MaxxPlay;
using Xunit;

namespace RalveZa.Tests.Apps
{
    [Collection("WavesFX")]
    public class MaxxPlayControllerTests
    {
        [Fact]
        public void ParametersReachTheDriverUnderTheirApiIdAndChangesComeBackUnderTheControllerId()
        {
            string state = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("WAVESFX_STATE", state);
            IController controller = new ControllerFactory().Create(ControllerType.MaxxPlay);
            object changed = null;
            controller.ValueChangeCallback += (parameter, value) => changed = parameter;
            try
            {
                Assert.True(controller.Initialize());
                Assert.True(controller.SetParameter((uint)MaxxPlayAPIValueType.GlobalPower, 1));

                Assert.Contains((int)APIValueType.GlobalPower + "=1", File.ReadAllText(state));
                Assert.Equal((uint)MaxxPlayAPIValueType.GlobalPower, changed);
                Assert.True(controller.GetParameter((uint)MaxxPlayAPIValueType.GlobalPower, out double value));
                Assert.Equal(1, value);
                Assert.False(controller.SetParameter((uint)MaxxPlayAPIValueType.NotSet, 1));
            }
            finally
            {
                controller.Uninitialize();
                File.Delete(state);
            }
        }
    }
}
