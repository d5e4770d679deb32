using System;
using System.ServiceModel;
using RalveZa.Client;
using RalveZa.CommandRouter;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Tests.TorritixEnterpriseClientFramework;
using Xunit;

namespace RalveZa.Tests.SettingsPlugin
{
    [Collection(nameof(ServiceFixture))]
    public class SettingsTests
    {
        private readonly ServiceFixture _Fixture;

        public SettingsTests(ServiceFixture fixture)
        {
            _Fixture = fixture;
        }

        [Fact]
        public void ExternalClientWithoutAdministratorRoleCannotChangeTheLock()
        {
            var host = new CommandRouterHost(_Fixture.Agent, "CommandRouter.SettingsTests");
            host.Open();
            try
            {
                var settings = new RalveZaClient("CommandRouter.SettingsTests", true).Create<ISettings>(new ClientInfo("do-cli", new Version(1, 0)));
                var name = new SettingsName("IMemoryPerformance.Level");

                var fault = Assert.ThrowsAny<FaultException>(() => settings.SetMetadata(name, new SettingsBaseItemMetadata(isLocked: true)));
                Assert.Contains("permission level", fault.Message);
                Assert.False((bool)settings.GetItem(name).Metadata.IsLocked);
            }
            finally
            {
                host.Close();
            }
        }
    }
}
