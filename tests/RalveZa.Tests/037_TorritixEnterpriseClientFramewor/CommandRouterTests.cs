using System;
using System.Collections.Generic;
using Torritix.Enterprise.Client.Framework.Settings;
using Router = RalveZa.CommandRouter.CommandRouter;
using RalveZa.Contract;
using RalveZa.Contract.Settings;
using Xunit;

namespace RalveZa.Tests.TorritixEnterpriseClientFramework
{
    [Collection(nameof(ServiceFixture))]
    public class CommandRouterTests
    {
        private static readonly ClientInfo _Client = new ClientInfo("do-cli", new Version(1, 0));
        private readonly Router _Router;

        public CommandRouterTests(ServiceFixture fixture)
        {
            _Router = new Router(fixture.Agent, true);
        }

        [Fact]
        public void RoutesACallToTheMethodItsArgumentsSelect()
        {
            var name = new SettingsName("IMemoryPerformance.Level");

            _Router.Execute(_Client, nameof(ISettings), "SetValue", name, "High");

            Assert.Equal("High", _Router.Execute(_Client, nameof(ISettings), "GetValue", name));
        }

        [Fact]
        public void RoutesACallWithANullArgumentToTheOverloadOfItsArgumentCount()
        {
            var items = (IReadOnlyList<SettingsItem>)_Router.Execute(_Client, nameof(ISettings), "GetItemList", "IMemoryPerformance.*", null);

            Assert.Contains(items, item => item.Name.Invariant.ToString() == "IMemoryPerformance.Level");
        }

        [Fact]
        public void ReportsAnUnknownContractAsAnError()
        {
            Assert.Throws<InvalidContractNameException>(() => _Router.Execute(_Client, "INoSuchContract", "GetPluginState"));
        }
    }
}
