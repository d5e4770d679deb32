/*
 * Starts the proximity sensor plugin by detecting the platform and sensor type and storing both in
 * properties. If a sensor is found, it saves the persistent settings file and keeps the current
 * plugin state; if not, it marks the plugin as failed on a hard dependency and logs the result. It
 * also supplies the settings handlers and exposes the base plugin state through a public property.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Communication;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract;
using RalveZa.Contract.ClientAnnunciator;
using RalveZa.Contract.Common;
using RalveZa.Contract.ProximitySensor;
using RalveZa.Plugin.ProximitySensor.Constants;
using RalveZa.Plugin.ProximitySensor.Settings;
using Microsoft.Win32;

namespace RalveZa.Plugin.ProximitySensor
{
    /// <summary>
    /// Proximity Sensor Plugin.
    /// </summary>
    [PluginInfo(
        Name = "ProximitySensor",
        Version = "1.0",
        Id = "67AFC606-73E5-4178-B0D4-6AF115230BA1",
        Description = "Torritix ExpressSign-in plugin that integrate with Torritix Optimizer.")]
    [ExcludeFromCodeCoverage]
    public sealed partial class ProximitySensor : Plugin<ProximitySensor>, IProximitySensor, IContract
    {
        private const int _FidaOnBoardingToastDelay = 1;
        private const int _FidaOnBoardingToastMaxRetryCount = 30;
        internal IClientAnnunciator clientAnnunciator;
        internal ServiceType Service;
        /// <summary>
        /// Static, so one logger serves every instance of the plugin.
        /// </summary>
        private static readonly ILog _Logger = LogFactory.GetLogger();

        /// <summary>
        /// Gets or Sets the plugin state object.
        /// </summary>
        public PluginStateInfo ProximityPluginState
        {
            // Reads and writes go straight to the base PluginStateInfo, so this property and the
            // base state always hold the same value.
            get
            {
                return PluginStateInfo;
            }
            set
            {
                PluginStateInfo = value;
            }
        }

        /// <summary>
        /// If service is stoped by user, it's true, else false.
        /// </summary>
        internal bool IsServiceStoppedByUser { get; set; }

        /// <summary>
        /// PC environment
        /// </summary>
        internal Platform Platform { get; set; }

        /// <summary>
        /// Sensor Adapter Type
        /// </summary>
        internal SensorType SensorType { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="agent">Agent object</param>
        public ProximitySensor(IAgent agent)
            : base(agent)
        {
        }

        /// <inheritdoc/>
        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            // Two handlers are returned: one for proxy settings built by CreateProxySettings, then
            // one for the static Settings type.
            return new SettingsRequestHandler[]
            {
                    new ProxySettingsHandler(global::RalveZa.Plugin.ProximitySensor.Settings.ProxySettings.CreateProxySettings(), null),
                    new StaticSettingsHandler<global::RalveZa.Plugin.ProximitySensor.Settings.Settings>(true),
            };
        }

        /// <inheritdoc/>
        protected override void OnStart()
        {
            // Both results are kept in properties, so they stay readable after OnStart returns,
            // whichever branch runs.
            Platform = DetectPlatform();
            SensorType = DetectSensor();
            // Any SensorType other than None counts as an available sensor; this path returns
            // early and leaves the plugin state as it was.
            if (SensorType != SensorType.None)
            {
                SavePersistentSettingsFile();
                return;
            }

            // Reached only when SensorType is None.
            base.PluginStateInfo = PluginStateInfo.HardDependencyFailure(DependencyFailCode.ProximitySensorUnavailable);
            // The message reads State after the assignment above, so it logs the new failure
            // state.
            _Logger.Info($"{PluginName} - Sensor is unavailable. Plugin state is updated to {base.PluginStateInfo.State}.");
        }
    }
}
