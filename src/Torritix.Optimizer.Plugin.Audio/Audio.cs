/*
 * Hosts the audio plugin. It owns one ExternalService, which the constructor creates and
 * initializes, and it exposes that service's readings through the IAudio members and the settings
 * handlers. On activation it retries initialization. On success it subscribes to settings change
 * events so that changes to the State setting reach the controller; on failure it publishes the
 * service's mapped failure state instead. Either way it then reconciles the stored
 * driver-installed flag, writing an activity feed entry when that flag flips, and deactivation
 * releases the controller and drops the subscriptions.
 */
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Extension;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract;
using RalveZa.Contract.Audio;
using RalveZa.Contract.Notification;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.Audio.Manager;
using RalveZa.Plugin.Audio.Settings;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using PluginStateInfo = RalveZa.Contract.Common.PluginStateInfo;

namespace RalveZa.Plugin.Audio
{
    /// <summary>
    /// Waves audio plugin.
    /// </summary>
    [PluginInfo(
        Name = "Audio",
        Version = "1.0.28",
        Id = "7744BAE8-9826-45EA-BC3B-4B599E69785A",
        Description = "Waves audio plugin that integrates with Torritix Optimizer."
        )]
    public sealed class Audio : Plugin<Audio>, IAudio
    {
        /// <summary>   The logger. </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(Audio));

        /// <summary>
        /// Assigned only in the constructor; the settings proxies read it through a lambda at call
        /// time rather than capturing the instance.
        /// </summary>
        private ExternalService _ExternalService;

        /// <summary>
        /// Initializes a new instance of the <see cref="Audio"/> class.
        /// </summary>
        /// <param name="agent"><see cref="IAgent"/> instance.</param>
        public Audio(IAgent agent)
            : base(agent)
        {
            // Initialization starts here so the service can answer queries before activation; a
            // RalveZaException during setup is caught and recorded inside the service rather than
            // thrown.
            _ExternalService = new ExternalService();
            _ExternalService.Initialize();
        }

        #region implements Plugin

        /// <summary>
        /// Create a <see cref="ISettingsLocalization"/> instance.
        /// </summary>
        /// <returns><see cref="ISettingsLocalization"/> instance.</returns>
        protected override ISettingsLocalization CreateSettingsLocalization()
        {
            return null;
        }

        /// <summary>
        /// The proxy handler gets a factory lambda rather than the service itself, so each get or
        /// set goes to whatever _ExternalService holds at that moment.
        /// </summary>
        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[]
            {
                new ProxySettingsHandler(ProxySettings.Create(() => _ExternalService),null),
                new StaticSettingsHandler<Settings.Settings>(true),
            };
        }

        protected override void OnStart()
        {
        }

        protected override void OnActivate()
        {
            // Initialize only builds a controller when none is held, so after a successful
            // constructor call this does nothing new; after OnDeactivate released the controller,
            // it creates a fresh one.
            _ExternalService.Initialize();

            if (_ExternalService.IsInitialized)
            {
                // Subscriptions happen only on successful initialization, so State changes are
                // never forwarded to a controller that failed to start.
                PluginSettings.ValueChanging += PluginSettings_ValueChanging;
                PluginSettings.ValueChanged += PluginSettings_ValueChanged;

                _Logger.Info("Waves audio plugin OnActivate succeeded");
            }
            else
            {
                // Codes listed in the service's map become a dependency-failure state; any other
                // outcome yields Inactive.
                PluginStateInfo = _ExternalService.GetPluginStateInfo();
            }

            // Runs on both paths so the driver-installed flag follows the latest initialization
            // result.
            UpdateActivityFeed();
        }

        protected override void OnDeactivate()
        {
            // Release only uninitializes and clears a controller that had initialized; one that
            // failed is kept as is.
            _ExternalService.Release();

            PluginSettings.ValueChanging -= PluginSettings_ValueChanging;
            PluginSettings.ValueChanged -= PluginSettings_ValueChanged;
        }

        protected override void OnNotification(Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
        {
            // Notifications are only logged; no plugin state changes.
            _Logger.Info($"Received notification {eventId}");
        }

        #endregion

        #region Plugin.Settings

        private void PluginSettings_ValueChanging(object sender, ValueChangingEventArgs e)
        {
        }

        private void PluginSettings_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Only a setting whose name ends in State is forwarded; all other changes are ignored
            // here.
            if (e.Name.LastPart != "State") return;

            // The new value is read back from the State config item, not from the event args, and
            // sent as the text True or False, which SetSettingValue converts with
            // Convert.ToBoolean into 1.0 or 0.0 for GlobalPower.
            if ((bool)Settings.Settings.State.Value)
            {
                _ExternalService.SetSettingValue("State", "True");
            }
            else
            {
                _ExternalService.SetSettingValue("State", "False");
            }
        }
        #endregion Plugin.Settings

        #region implements IAudio
               
        public string[] GetAudioSupportedFeaturesList()
        {
            // Yields null rather than an empty array when no service is held.
            return _ExternalService?.GetAudioSupportedFeaturesList();
        }

        public bool IsAudioDriverCurrent()
        {
            // Reports the controller's IsAutoMuteSupported reading, which is false when the
            // service is absent or uninitialized, or when the read fails.
            return _ExternalService?.GetSettingValue<bool>("IsAutoMuteSupported") ?? false;
        }

        /// <summary>   Gets the sample instance.</summary>
        /// <param name="callerMemberName"> (Optional) Name of the caller member. </param>
        /// <returns>   The sample instance. </returns>
        private IExternalService GetSampleInstance([CallerMemberName]string callerMemberName = null)
        {
            if (_ExternalService != null)
            {
                return _ExternalService;
            }

            string reason = $"Unable to call IAudio.{callerMemberName} because a channel to the update service module was not initialized";
            _Logger.Error(reason);

            throw new PluginInvocationException(reason);
        }

        private void UpdateActivityFeed()
        {
            // DriverInstalledStatus defaults to true, so an entry appears only on a transition: OK
            // when an initialized controller follows a stored false, Critical when a confirmed
            // DriverNotInstalled follows a stored true.
            if (_ExternalService.IsInitialized)
            {
                if (!(bool)Settings.Settings.DriverInstalledStatus.Value)
                {
                    // The flag is written before logging, so the next activation with the same
                    // outcome logs nothing.
                    Settings.Settings.DriverInstalledStatus.Value = true;
                    _Logger.ActivityNormal(PerformanceFeedStatus.OK, "PerfFeed_Feature_Title_Audio", "AUDIO", "PerfFeed_Audio_InstalledMissingAudioDriver", "Installed missing audio driver");
                }
            }
            else
            {
                // Only mark as 'missing' when confirmed then if previously marked present.
                if (_ExternalService.IsDriverNotInstalled && (bool)Settings.Settings.DriverInstalledStatus.Value)
                {
                    // Other failure codes, such as an RPC failure or an unsupported platform,
                    // leave the flag untouched.
                    Settings.Settings.DriverInstalledStatus.Value = false;
                    _Logger.ActivityNormal(PerformanceFeedStatus.Critical, "PerfFeed_Feature_Title_Audio", "AUDIO", "PerfFeed_Audio_MissingAudioDriver", "Your PC is missing an audio driver which can affect your audio experience.");
                }
            }
        }
        #endregion
    }
}
