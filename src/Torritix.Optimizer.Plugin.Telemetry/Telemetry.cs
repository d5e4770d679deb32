using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Selector;
using Torritix.Obviria.Configuration.Storage;
using LorveVan;
using RalveZa.Contract.Common;
using RalveZa.Contract.Notification;
using RalveZa.Contract.Telemetry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace RalveZa.Plugin.Telemetry
{
    [PluginInfo(Name = "Telemetry", Version = "1.0", Id = "4C2F6A8E-3B1D-4E57-9A0C-7D5E2B8F1A64", Description = "Telemetry plugin sending the events of all plugins to Platinum.")]
    public sealed class Telemetry : Plugin<Telemetry>, ITelemetry
    {
        private const int HEARTBEAT_EVENT_ID = 1;
        private const int HEARTBEAT_DAY_INTERVAL = 1;
        private const string NOT_FOUND = "NotFound";

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(Telemetry));
        private static readonly Func<ConfigPolicy, string> _GetConfigPolicy = configPolicy => ConfigurationManager.GetConfigPolicy(configPolicy, NOT_FOUND);

        private PlatinumProvider _Provider;

        public Telemetry(IAgent agent) : base(agent)
        {
        }

        protected override IConfigurationHandler CreateConfigurationHandler()
        {
            return new ConfigurationHandler<TelemetryConfig>();
        }

        /// <summary>
        /// Keeps <see cref="PersistentSetting"/> in a file of its own; it has no settings metadata, so it is no settings handler's.
        /// </summary>
        protected override void OnStart()
        {
            ConfigManager.Configure(typeof(PersistentSetting), new FirstReadLastWriteSelector(new XmlFileStorage(ApplicationData.GetLocalPathName("Telemetry.PersistentSetting.cfg"))), true);
        }

        protected override void OnActivate()
        {
            try
            {
                _Provider = new PlatinumProvider(
                    new Onboarding { ApiKey = TelemetryConfig.PlatinumApiKey, ApiSecret = TelemetryConfig.PlatinumApiSecret, EndpointUrl = TelemetryConfig.PlatinumEndpointUrl },
                    new Onboarding { ApiKey = TelemetryConfig.LogFileApiKey, ApiSecret = TelemetryConfig.LogFileApiSecret, EndpointUrl = TelemetryConfig.LogFileEndpointUrl },
                    Path.Combine(ApplicationData.EnvironmentFolder, "Telemetry"),
                    ApplicationData.Version.ToString());
            }
            catch (Exception ex)
            {
                _Logger.Error("Failed to initialize the Platinum clients.", ex);
                PluginStateInfo = PluginStateInfo.HardDependencyFailure(DependencyFailCode.TelemetryInitializationFailure);
                return;
            }

            Scheduler.EventExpired += Scheduler_EventExpired;

            if (!PersistentSetting.IsOneTimePingSent)
            {
                Task.Run(async () =>
                {
                    await _Provider.SendOneTimePingAsync().ConfigureAwait(false);
                    PersistentSetting.IsOneTimePingSent = true;
                });
            }

            if (!PersistentSetting.IsHeartbeatScheduled)
            {
                Scheduler.RegisterEveryNumberOfDaysEvent(HEARTBEAT_EVENT_ID, HEARTBEAT_DAY_INTERVAL, DateTime.Now.TimeOfDay);
                PersistentSetting.IsHeartbeatScheduled = true;
            }

            if (_GetConfigPolicy(ConfigPolicy.TelemetryConsent) != PersistentSetting.TelemetryConsent)
            {
                SendConfigPolicyEvent();
            }

            // The plugins that send through telemetry (LorveVan's settings events) start once it can send.
            Task.Run(() => CommandRouter.NotifyAll(TelemetryEvent.OnEnable, nameof(TelemetryEvent.OnEnable), new List<NotificationArgument>()));
        }

        protected override void OnDeactivate()
        {
            if (Scheduler != null)
            {
                Scheduler.EventExpired -= Scheduler_EventExpired;
            }

            _Provider?.Dispose();
            _Provider = null;
        }

        /// <summary>
        /// Queues an event for Platinum.
        /// </summary>
        /// <returns>True when the event is queued.</returns>
        public bool Send(Event @event)
        {
            return _Provider != null && _Provider.Queue(@event);
        }

        /// <summary>
        /// Queues the "DO-Policy" event with the configuration policies, and records the telemetry consent it reported.
        /// </summary>
        /// <returns>True when the event is queued.</returns>
        public bool SendConfigPolicyEvent()
        {
            var consent = _GetConfigPolicy(ConfigPolicy.TelemetryConsent);
            if (!Send((ComplexEvent)new ConfigPolicyEvent(_GetConfigPolicy(ConfigPolicy.HeadlessMode), _GetConfigPolicy(ConfigPolicy.SkipProximity), consent)))
            {
                return false;
            }

            PersistentSetting.TelemetryConsent = consent;
            return true;
        }

        private void Scheduler_EventExpired(object sender, PluginSchedulerEventArgs e)
        {
            if ((int)e.ScheduledEvent.EventID == HEARTBEAT_EVENT_ID)
            {
                _Provider?.SendHeartbeatAsync();
            }
        }
    }
}
