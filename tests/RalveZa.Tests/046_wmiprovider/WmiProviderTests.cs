using System;
using RalveZa.Tests.TorritixEnterpriseClientFramework;
using RalveZa.WmiProvider;
using Xunit;

namespace RalveZa.Tests.WmiProvider
{
    [Collection(nameof(ServiceFixture))]
    public class WmiProviderTests
    {
        [Fact]
        public void OnlyEnumAndBoolSettingsAreAttributesAndSetAttributeReportsItsStatus()
        {
            var notExposed = Assert.ThrowsAny<Exception>(() => new WmiEnumerationAttribute("MemoryPerformance.Level"));
            Assert.Equal("InstanceNotFoundException", notExposed.GetType().Name);
            Assert.Equal("True", new WmiEnumerationAttribute("MemoryPerformance.Enabled").CurrentValue);

            var service = new WmiRalveZaService("RalveZaService");
            service.SetAttribute("MemoryPerformance.Enabled", "False", out int status);
            Assert.Equal(0, status);
            Assert.Equal("False", new WmiEnumerationAttribute("MemoryPerformance.Enabled").CurrentValue);

            service.SetAttribute("MemoryPerformance.Boost", "False", out status);
            Assert.Equal(2, status);
        }
    }
}
