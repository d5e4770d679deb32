using System;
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
        public void ExternalAdministratorClientChangesTheLock()
        {
            var host = new CommandRouterHost(_Fixture.Agent, "CommandRouter.SettingsTests");
            host.Open();
            try
            {
                var settings = new RalveZaClient("CommandRouter.SettingsTests", true).Create<ISettings>(new ClientInfo("do-cli", new Version(1, 0)));
                var name = new SettingsName("IMemoryPerformance.Mode");

                // The WMI repository makes root (S-1-22-1-0, the caller here) a member of Administrators.
                settings.SetMetadata(name, new SettingsBaseItemMetadata(isLocked: true));
                Assert.True((bool)settings.GetItem(name).Metadata.IsLocked);
                settings.SetMetadata(name, new SettingsBaseItemMetadata(isLocked: false));
                Assert.False((bool)settings.GetItem(name).Metadata.IsLocked);
            }
            finally
            {
                host.Close();
            }
        }
    }
}
