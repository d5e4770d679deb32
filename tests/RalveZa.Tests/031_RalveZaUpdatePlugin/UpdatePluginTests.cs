using System;
using System.Collections.Generic;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.AutoUpdate.Interfaces;
using Torritix.Client.Framework.Security.Interfaces;
using RalveZa.Plugin.Update;
using Xunit;

namespace RalveZa.Tests.UpdatePlugin
{
    // 031's DcfUpdater reacting to the status and error events of the agent's auto-update plugin.
    [Collection("AutoUpdate")]
    public sealed class UpdatePluginTests
    {
        // the plugin, which DcfUpdater reaches as Plugin<Update>.Instance (one per process)
        private static readonly Update _Plugin = new Update(NewAgent());

        private readonly AutoUpdateEvents _AutoUpdate;

        private readonly DcfUpdater _Updater;

        private readonly List<UpdateToastEvents> _Toasts = new List<UpdateToastEvents>();

        // Raises the events the test asks for and records the triggers it receives.
        public sealed class AutoUpdateEvents : BaseAgentPlugin, IAutoUpdate
        {
            public AutoUpdateEvents(IAgent agent) : base(agent, "AutoUpdateEvents")
            {
            }

            public List<StateTrigger> Triggers { get; } = new List<StateTrigger>();

            public bool IsAutoUpdateEnabled { get; set; }

            public int PollingInterval { get; set; }

            public int InitialCheckForUpdateDelay { get; set; }

            public IProductExperienceSettings Settings { get; set; }

            public bool EnableTriggeredStates { get; set; }

            public event EventHandler<IAutoUpdateStatusArgs> AutoUpdateStatusEvent;

            public event EventHandler<IAutoUpdateErrorArgs> AutoUpdateErrorEvent;

            public void Raise(AutoUpdateStatus status) => AutoUpdateStatusEvent?.Invoke(this, new Torritix.Client.Framework.AutoUpdate.Plugin.AutoUpdateStatusArgs(status));

            public void Raise(AutoUpdateError error) => AutoUpdateErrorEvent?.Invoke(this, new Torritix.Client.Framework.AutoUpdate.Plugin.AutoUpdateErrorArgs(error));

            public void RaiseTrigger(StateTrigger trigger) => Triggers.Add(trigger);

            public void RegisterForUpdates(string registrationName, string cdnUri, string manifestFileName, ISslCertVerifier sslCertVerifier, IJsonSigningVerifier manifestCertificateVerifier,
                IFileSigningVerifier fileCertificateVerifier, RegistrationRebootSettings registrationRebootSettingsOverride = null, Func<IProductUpgradeCheckInfo, IReleaseInfo> productUpgradeCheckCallback = null)
            {
            }

            public void RegisterForUpdates(string registrationName, Uri cdnUri, string manifestFileName, ISslCertVerifier sslCertVerifier, IJsonSigningVerifier manifestCertificateVerifier,
                IFileSigningVerifier fileCertificateVerifier, RegistrationRebootSettings registrationRebootSettingsOverride = null, Func<IProductUpgradeCheckInfo, IReleaseInfo> productUpgradeCheckCallback = null)
            {
            }

            protected override string GetPluginState() => string.Empty;
        }

        private static AgentService NewAgent()
        {
            var agent = new AgentService(new AgentConfigWindows { ProductName = "RalveZa", ServiceName = "RalveZa.UpdateTests", PluginWildcards = new string[0] });
            agent.LoadPlugins<IAgentPlugin>(new[] { typeof(AutoUpdateEvents) });
            return agent;
        }

        public UpdatePluginTests()
        {
            var agent = NewAgent();
            _AutoUpdate = (AutoUpdateEvents)agent.FindPluginByType(typeof(IAutoUpdate));
            Assert.NotNull(_Plugin);
            _Updater = new DcfUpdater(agent, "https://updater.example/Update");
            Assert.True(_Updater.RegisterForUpdates());
            _Updater.DcfUpdaterToastEventHandler += e => _Toasts.Add(e);
            Settings.AutoApply.Value = false;
            Settings.UpdateAvailable.Value = false;
        }

        [Fact]
        public void AnAvailableUpdateIsOfferedWithAToastWhenNotAppliedAutomatically()
        {
            _AutoUpdate.Raise(AutoUpdateStatus.UpdateAvailable);

            Assert.True(Settings.UpdateAvailable.Value);
            Assert.Equal("Available", string.Join(" ", _Toasts));
            Assert.Empty(_AutoUpdate.Triggers);
        }

        [Fact]
        public void AnAvailableUpdateIsDownloadedAndInstalledWhenAppliedAutomatically()
        {
            Settings.AutoApply.Value = true;

            _AutoUpdate.Raise(AutoUpdateStatus.UpdateAvailable);
            _AutoUpdate.Raise(AutoUpdateStatus.DownloadComplete);

            Assert.True(Settings.UpdateInProgress.Value);
            Assert.Equal("DownloadAndInstallRequested Install", string.Join(" ", _AutoUpdate.Triggers));
            Assert.Empty(_Toasts);
        }

        [Fact]
        public void AFailedCheckOrDownloadKeepsTheUpdateOfferedWithAFailureToast()
        {
            foreach (var error in new[] { AutoUpdateError.CheckForUpdateTimedOut, AutoUpdateError.CheckForUpdateThrewException, AutoUpdateError.DownloadTimedOut, AutoUpdateError.DownloadAndInstallThrewException })
            {
                Settings.UpdateInProgress.Value = true;
                _AutoUpdate.Raise(error);
                Assert.True(Settings.UpdateAvailable.Value);
                Assert.False(Settings.UpdateInProgress.Value);
            }
            Assert.Equal(4, _Toasts.Count);
            Assert.All(_Toasts, toast => Assert.Equal(UpdateToastEvents.Failure, toast));
        }

        [Fact]
        public void APollFindingNoNewerVersionShowsTheCompletedToastOnlyAfterAnInstall()
        {
            Settings.UpdateFromUi.Value = false;
            Settings.UpdateInProgress.Value = false;
            _AutoUpdate.Raise(AutoUpdateStatus.UpToDate);
            Assert.Empty(_Toasts);

            Settings.UpdateInProgress.Value = true;
            _AutoUpdate.Raise(AutoUpdateStatus.UpToDate);
            Assert.Equal("Completed", string.Join(" ", _Toasts));
            Assert.False(Settings.UpdateInProgress.Value);
        }

        [Fact]
        public void ACancelledUpdateIsNoLongerOffered()
        {
            Settings.UpdateAvailable.Value = true;

            _AutoUpdate.Raise(AutoUpdateError.Cancelled);

            Assert.False(Settings.UpdateAvailable.Value);
            Assert.Empty(_Toasts);
        }
    }
}
