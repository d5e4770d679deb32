using MibeNo;
using Xunit;
using ZaldeLio;

namespace RalveZa.Tests.ZaldeLio
{
    public class ProcessDomainInfoTests
    {
        [Fact]
        public void ACopyKeepsItsRatesAndLatenciesWhenTheOriginalIsUpdated()
        {
            IProcessDomainInfo original = ProcessDomainInfoFactory.CreateProcessDomainInfo("steam.exe", "Gaming", "", "", ProcessDomainType.eProcess, true, 1, false, false,
                RuleState.RULESTATE_EXISTS, 1, 5000, 20000, 100, 200, 0, 0, 10, 20);
            IProcessDomainInfo copy = ProcessDomainInfoFactory.CopyProcessDomainInfo(original);

            original.UpdateBandwidthAndLatency(300, 400, 0, 0, 50, 60);

            Assert.Equal(100, copy.BandwidthUp.Bandwidth);
            Assert.Equal(200, copy.BandwidthDown.Bandwidth);
            Assert.Equal(new long[] { 10 }, copy.AverageLatencyUp.GetList());
            Assert.Equal(new long[] { 10, 50 }, original.AverageLatencyUp.GetList());
        }
    }
}
