using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalveZa.Contract;
using RalveZa.Contract.Battery;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.Battery;
using RalveZa.Plugin.Battery.BmuDataProcessing;
using Xunit;

namespace RalveZa.Tests.Battery
{
    public class BatteryTests : IDisposable
    {
        // the BIOS keeps the charge mode set in its state file: the test's own, so each run starts from the repository's
        private readonly string _BiosState = Path.GetTempFileName();

        public BatteryTests()
        {
            Environment.SetEnvironmentVariable("WMI_BFN_STATE", _BiosState);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WMI_BFN_STATE", null);
            File.Delete(_BiosState);
        }

        /// <summary>
        /// Raw BMU data as the diagnostics interface dumps it ("XX " a byte): block 0 (Batman3 version 2, 498 bytes of
        /// tables), then blocks of their number and 29 table bytes, every table byte the given one.
        /// </summary>
        private static string RawBmuData(byte fill)
        {
            var bytes = new List<byte> { 0, 0xF2, 0x01, 0x00, 0x02 };
            bytes.AddRange(new byte[27]);
            for (byte block = 1; block <= 18; block++)
            {
                bytes.Add(block);
                bytes.AddRange(Enumerable.Repeat(fill, 29));
                bytes.AddRange(new byte[2]);
            }

            return string.Concat(bytes.Select(b => b.ToString("X2") + " "));
        }

        [Fact]
        public void BmuTablesOfAFirstReadHaveNoDiffsAndTheNextReadGivesTheirGrowth()
        {
            var none = Enumerable.Repeat(string.Empty, 8).ToList();
            Assert.True(BmuDataTransform.GetTableDiffs(RawBmuData(1), none, out List<string> first, out List<string> firstDiffs));
            Assert.Null(firstDiffs);
            Assert.Equal("2", (string)PersistentSettings.Batman3Version);

            Assert.True(BmuDataTransform.GetTableDiffs(RawBmuData(3), first, out List<string> latest, out List<string> diffs));
            Assert.Equal(8, diffs.Count);
            // table 1: 48 uint16 counters (0x0303 - 0x0101), then 8 uint32 counters (0x03030303 - 0x01010101)
            Assert.Equal(Enumerable.Repeat("514", 48).Concat(Enumerable.Repeat("33686018", 8)), diffs[0].Split(','));
            // table 5 is kept as its largest duration, count and unsupported count and smallest wake
            Assert.Equal("771,771,771,771", latest[6]);
            Assert.Equal("514,514,514,514", diffs[6]);
        }

        [Fact]
        public void ChargeModeSetThroughTheDaBufferIsWhatTheNextReadGivesUnlessTheBiosOrTheCurrentModeRefuses()
        {
            var controller = new BatteryController();

            Assert.Equal("CN0WYRVC7470034U0C3UA01", controller.GetEPPID());
            Assert.True(controller.SetChargeMode(ChargingModes.PredominatelyAcUse).IsSucceeded(out ValueSetState state));
            Assert.Equal(ValueSetState.Pending, state);
            Assert.Equal(ChargingModes.PredominatelyAcUse, controller.GetChargeMode());

            // this BIOS does not support the advanced mode
            Assert.Equal(FailCode.BatteryFailedToSetChargeMode, ((FailResult)controller.SetChargeMode(ChargingModes.AdvancedChargingMode)).Code);
            Assert.Equal(ChargingModes.PredominatelyAcUse, controller.GetChargeMode());

            // express charge is left alone once set
            Assert.True(controller.SetChargeMode(ChargingModes.ExpressCharge).IsSucceeded());
            Assert.Equal(FailCode.ExpressChargeMode, ((FailResult)controller.SetChargeMode(ChargingModes.StandardCharge)).Code);
            Assert.Equal(ChargingModes.ExpressCharge, controller.GetChargeMode());
        }
    }
}
