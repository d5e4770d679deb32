using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RalveZa.Contract;
using RalveZa.Contract.ClientAnnunciator;
using RalveZa.Contract.LorveVan;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.LorveVan;
using RalveZa.Tests.ClientAnnunciator;
using RalveZa.Tests.TorritixEnterpriseClientFramework;
using Torritix.Enterprise.Client.Framework.Extension;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Torritix.Enterprise.Client.Framework.Settings;
using Torritix.Obviria.Scheduler;
using Xunit;
using LorveVanPlugin = RalveZa.Plugin.LorveVan.LorveVan;

namespace RalveZa.Tests.DisplayableElements
{
    [Collection(nameof(ServiceFixture))]
    public class LorveVanTests
    {
        private static LorveVanPlugin _Plugin;
        private readonly ServiceFixture _Fixture;

        public LorveVanTests(ServiceFixture fixture)
        {
            _Fixture = fixture;
            if (_Plugin == null)
            {
                // The default AppConfig's UISuggestions.xml and UIStickies.xml, where the expanded AppConfig keeps them.
                var extracted = Path.Combine(global::LorveVan.ApplicationData.EnvironmentFolder, "AppConfig", "Extracted");
                Directory.CreateDirectory(extracted);
                foreach (var file in new[] { "UISuggestions.xml", "UIStickies.xml" })
                {
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../src/RalveZa/AppConfig/Default", file), Path.Combine(extracted, file), true);
                }

                _Plugin = (LorveVanPlugin)_Fixture.Load(typeof(LorveVanPlugin), typeof(ILorveVan));
            }
        }

        private static ProxySettingsItem Item(string name) => ProxySettings.ProxySettingsItems.SingleOrDefault(item => item.Name.ToString() == name);

        [Fact]
        public void EachSuggestionAndStickyOfTheXmlHasItsSettings()
        {
            Assert.Equal("https://www.torritix.example/optimizer/analytics", Item("Suggestions.AnalyticsReportUtilization.URL").GetValue());
            Assert.Equal("14", Item("StickyBanners.PowerPersona.Duration").GetValue());
            Assert.NotNull(Item("StickyBanners.AudioDriver.Status"));
            Assert.Null(Item("StickyBanners.AudioDriver.Duration"));
        }

        [Fact]
        public void TurningBetaFeaturesOffTurnsOffEachFeatureOfTheList()
        {
            var settings = _Plugin.CommandRouter.Get<ISettings>();
            var feature = new SettingsName("ILorveVan.Suggestions");
            BetaFeatures.FeatureList = new[] { feature.ToString() };
            try
            {
                Assert.True(settings.SetValue(new SettingsName("ILorveVan.BetaFeatures"), false).IsSucceeded());

                Assert.Equal(false, settings.GetValue(feature));
            }
            finally
            {
                BetaFeatures.FeatureList = new[] { "INetwork.OptimizeTraffic" };
                settings.SetValue(new SettingsName("ILorveVan.BetaFeatures"), true);
                settings.SetValue(feature, true);
            }
        }

        [Fact]
        public void ARegisteredClientReceivesTheChangeOfTheSuggestionsWithItsValues()
        {
            var settings = _Plugin.CommandRouter.Get<ISettings>();
            var name = new SettingsName("ILorveVan.Suggestions");
            settings.SetValue(name, true);
            try
            {
                var received = ClientAnnunciatorTests.ReceiveSigned((IClientAnnunciator)_Fixture.Agent.FindPluginByType(typeof(IClientAnnunciator)), () => settings.SetValue(name, false));

                var change = Assert.IsType<SettingsChangedMessage>(received).ChangedSettingsList.Single();
                Assert.Equal(typeof(ILorveVan), received.Source);
                Assert.Equal(true, Assert.IsType<DisplayableValue<object>>(change.ValueFrom).Invariant);
                Assert.Equal(false, change.ValueTo);
            }
            finally
            {
                settings.SetValue(name, true);
            }
        }

        [Fact]
        public void StartSSBTimerReEnablesTheElementWhenItsEventFallsDue()
        {
            var status = Item("Suggestions.AppPerformanceSelectApplications.Status");
            status.SetValue(DisplayableElementStatus.Inactive);

            _Plugin.StartSSBTimer("Suggestions", "AppPerformanceSelectApplications", 7, true);

            var due = _Fixture.Agent.GetScheduler().GetEvents(nameof(ILorveVan)).Single(e => e.ExactTime > DateTime.Now.AddDays(6.9));
            typeof(LorveVanPlugin).GetMethod("EventExpired", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(_Plugin, new object[] { null, new PluginSchedulerEventArgs(new SchedulerEventArgs(due, due.ExactTime.Value)) });
            Assert.Equal(DisplayableElementStatus.Active, status.GetValue());
        }
    }
}
