using RalveZa.Contract;
using Xunit;

namespace RalveZa.Tests.Optimizer
{
    public class ContractManagerTests
    {
        [Fact]
        public void GetContractFindsEveryContractByItsName()
        {
            string[] names =
            {
                "IAnalytics", "IAppPerformance", "IAudio", "IBattery", "IBatteryExtender", "IBiosAlert", "IBiosAttributes",
                "IClientAnnunciator", "IDiscreteGraphics", "IDynamicCharge", "ILorveVan", "IMemoryPerformance", "INetwork",
                "IPowerManager", "IPrivacy", "IProximitySensor", "ISample", "ISettings", "ITelemetry", "ITest", "IToast", "IUpdate"
            };

            foreach (string name in names)
            {
                Assert.True(ContractManager.Contains(ContractManager.GetContract(name)), name);
                Assert.Equal(name, ContractManager.GetContract(name).Name);
            }

            Assert.Null(ContractManager.GetContract("IContract"));
        }
    }
}
