using RalveZa.BiosIntf;
using RalveZa.Plugin.PowerManager.SMBios;
using Xunit;

namespace RalveZa.Tests.PowerManager
{
    /// <summary>The BIOS's answer to the thermal table DA call (class 0x11, selector 0x13) as ThermalTable reads it.</summary>
    public class ThermalTableTests
    {
        private static ThermalTable Parse(int res1, uint res2, uint res3)
        {
            var table = new ThermalTable();
            table.ParseBiosData(new MarshalBiosData { cbRes1 = res1, cbRes2 = res2, cbRes3 = res3 });
            return table;
        }

        [Fact]
        public void SupportedModesCurrentModeAndFanFailureComeFromTheirBytes()
        {
            var table = Parse(0, 0x2F, 0x01000004);

            Assert.Equal(CommandReturnCode.Success, table.Status);
            Assert.Equal(ThermalMode.GraphicsOptimized | ThermalMode.Ultra | ThermalMode.Quiet | ThermalMode.Cool | ThermalMode.Balanced, table.SupportedThermalModes);
            Assert.Equal(ThermalMode.Quiet, table.ThermalMode);
            Assert.Equal(FanFailureMode.FanFailure, table.FanFailureMode);
        }

        [Theory]
        [InlineData(0x40u, 0x01u)]
        [InlineData(0x0Fu, 0x10u)]
        public void AModeByteOutOfRangeMakesTheBufferInvalid(uint supported, uint current)
        {
            Assert.Equal(CommandReturnCode.InvalidInterfaceBuffer, Parse(0, supported, current).Status);
        }

        [Fact]
        public void AFailedCallKeepsItsStatusAndReadsNothing()
        {
            var table = Parse(-1, 0x0F, 0x01);

            Assert.Equal(CommandReturnCode.Failure, table.Status);
            Assert.Equal((ThermalMode)0, table.SupportedThermalModes);
        }

        [Fact]
        public void TheCommandCarriesItsTypeAndModeWithAnUnknownStatus()
        {
            var data = new ThermalTable { Type = ThermalTableCommandType.Set, ThermalMode = ThermalMode.Cool }.AsBiosData();

            Assert.Equal(new uint[] { 1, 2 }, new[] { data.cbArg1, data.cbArg2 });
            Assert.Equal(CommandReturnCode.Unknown, (CommandReturnCode)data.cbRes1);
        }
    }
}
