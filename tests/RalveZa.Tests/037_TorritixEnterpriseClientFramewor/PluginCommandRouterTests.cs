using System.Linq;
using RalveZa.Contract.Settings;
using Xunit;

namespace RalveZa.Tests.TorritixEnterpriseClientFramework
{
    [Collection(nameof(ServiceFixture))]
    public class PluginCommandRouterTests
    {
        public PluginCommandRouterTests(ServiceFixture fixture)
        {
        }

        [Fact]
        public void PluginReachesAnotherThroughItsCommandRouter()
        {
            var settings = MemoryPerformancePlugin.Instance.CommandRouter.Get<ISettings>();

            Assert.Contains(settings.GetItemList(), item => (string)item.Name.Invariant == "IMemoryPerformance.Level");
        }
    }
}
