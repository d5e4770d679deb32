using System;
using RalveZa.Contract.PowerManager;
using RalveZa.Tests.PowerManager;
using RalveZa.Tests.TorritixEnterpriseClientFramework;
using RalveZa.WmiProvider;
using Xunit;

namespace RalveZa.Tests.WmiProvider
{
    [Collection(nameof(ServiceFixture))]
    public class WmiProviderTests
    {
        private readonly ServiceFixture _Fixture;

        public WmiProviderTests(ServiceFixture fixture)
        {
            _Fixture = fixture;
        }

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

        [Fact]
        public void AnEnumAttributeIsSetByTheNameOfItsValue()
        {
            // the PowerManager plugin over its stand-ins' state as its own tests make it
            using (new PowerManagerSettingsTests())
            {
                _Fixture.Load(typeof(RalveZa.Plugin.PowerManager.PowerManager), typeof(IPowerManager));

                new WmiRalveZaService("RalveZaService").SetAttribute("PowerManager.Settings.EPP", "BestBatteryLife", out int status);

                Assert.Equal(0, status);
                Assert.Equal("BestBatteryLife", new WmiEnumerationAttribute("PowerManager.Settings.EPP").CurrentValue);
            }
        }
    }
}
