using System;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Selector;
using Torritix.Obviria.Configuration.Storage;
using Torritix.Obviria.Logger;
using Torritix.Obviria.Scheduler;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Extension;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Torritix.Enterprise.Client.Framework.Settings;
using LorveVan;
using RalveZa.Contract.Battery;
using RalveZa.Contract.BatteryExtender;
using RalveZa.Contract.Common;
using RalveZa.Contract.PowerManager;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Telemetry;
using System.IO;
using LorveVan.ManagementEvent;
using System.Management;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using system = System;
using System.Windows.Forms;


namespace RalveZa.Plugin.BatteryExtender
{
    /// <summary>
    /// BatteryExtender Plugin Implementation
    /// </summary>
    [PluginInfo(Name = "BatteryExtender", Version = "1.0", Id = "72FAA96E-FE15-46B4-9BA4-4FC13F967B72", Description = "BatteryExtender Plugin.")]
    public sealed class BatteryExtender : Torritix.Enterprise.Client.Framework.Plugin<BatteryExtender>, IBatteryExtender
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(BatteryExtender));

        private readonly IBatteryExtenderController _BatteryExtenderController;

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="agent">The Agent that this plugin communicates with</param>
        public BatteryExtender(Torritix.Client.Framework.Agent.IAgent agent)
            : this(agent, BatteryExtenderController.Instance)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="agent">The Agent that this plugin communicates with</param>
        /// <param name="batteryExtenderController">BatteryExtender controller.</param>
        public BatteryExtender(Torritix.Client.Framework.Agent.IAgent agent, IBatteryExtenderController batteryExtenderController)
            : base(agent)
        {
            _BatteryExtenderController = batteryExtenderController;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called when the plugin framework has started this plugin.
        /// </summary>
        protected override void OnStart()
        {
            ConfigurePersistentSettingsFile();
        }

        /// <summary>
        /// Plugin stop override method.
        /// </summary>
        protected override void OnStop()
        {
        }

        /// <summary>
        /// Called when the plugin framework recycles a Plugin, or this Plugin loses its registration on the Plugin Router's routing table.
        /// </summary>
        protected override void OnActivate()
        {
            PluginSettings.ValueChanging += PluginSettings_ValueChanging;
            PluginSettings.ValueChanged += PluginSettings_ValueChanged;

            Scheduler.EventExpired += _BatteryExtenderController.SchedulerTimerExpired;

            if (Settings.State.Value == true)
            {
                _BatteryExtenderController.ActivateBatteryExtender();
            }
        }

        /// <summary>
        /// Called when the plugin framework deactivates.
        /// </summary>
        protected override void OnDeactivate()
        {
            PluginSettings.ValueChanging -= PluginSettings_ValueChanging;

            PluginSettings.ValueChanged -= PluginSettings_ValueChanged;

            Scheduler.EventExpired -= _BatteryExtenderController.SchedulerTimerExpired;
        }

        /// <summary>
        /// Called when the plugin framework requires the Plugin's settings handler.
        /// </summary>
        /// <returns>The handler for the communication pipeline to deliver settings messages</returns>
        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[]
            {
                new StaticSettingsHandler<Settings>(true)
            };
        }

        /// <summary>
        /// Called when the plugin framework requires the Plugin's configuration handler.
        /// </summary>
        /// <returns>The reference to the plugin's Configuration handler.</returns>
        protected override IConfigurationHandler CreateConfigurationHandler()
        {
            return new ConfigurationHandler<BatteryExtenderConfig>();
        }
       
        /// <summary>
        /// Called when one or more plugin settings is about to change.
        /// </summary>
        /// <param name="sender">Object calling the method.</param>
        /// <param name="e">The event arguments.  See <see cref="ValueChangingEventArgs"/></param>
        private void PluginSettings_ValueChanging(object sender, ValueChangingEventArgs e)
        {

        }

        /// <summary>
        /// Called when one or more plugin settings is changed.
        /// </summary>
        /// <param name="sender">Object calling the method.</param>
        /// <param name="e">The event arguments.  See <see cref="ValueChangedEventArgs"/></param>
        private void PluginSettings_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            CheckSettingsChange(e.Name.LastPart, e.ValueTo.ToString());
        }

        /// <summary>
        /// CheckSettingsChange.
        /// </summary>
        /// <param name="name">Setting initiating the change</param>
        /// <param name="value">Value of setting.</param>
        private void CheckSettingsChange(string name, string value)
        {
            switch (name)
            {
                case "State":
                    if (bool.TryParse(value, out bool state))
                    {
                        if (!state)
                        {
                            _BatteryExtenderController.Stop();
                        }
                        else
                        {
                             _BatteryExtenderController.StartBatteryExtenderController();
                        }
                    }
                    break;
                default:
                    _Logger.Error($"PluginSettings_ValueChanged: {name} is not the setting item of BatteryExtender");
                    break;
            }

        }


        /// <summary>
        /// Set method for pluginStateInfo
        /// </summary>
        /// <param name="pluginStateInfo">pluginStateInfo to be added</param>
        public void SetPluginStateInfo(PluginStateInfo pluginStateInfo)
        {
            PluginStateInfo = pluginStateInfo;
        }

        /// <summary>
        /// Method that configures the persistent settings.
        /// </summary>
        private void ConfigurePersistentSettingsFile()
        {
            try
            {
                ConfigureFile(false);
            }
            catch (Exception ex)
            {
                _Logger.Error("ConfigurePersistentSettingsFile: Exception: ", ex);
                ConfigureFile(true);
            }
        }

        /// <summary>
        /// Method to support optionally deleting the persistent settings file as part of the configure process.
        /// </summary>
        /// <param name="deleteFile">If true, the persistent settings file is deleted.</param>
        private void ConfigureFile(bool deleteFile)
        {
            string filePath = ApplicationData.GetLocalPathName("BatteryExtender.cfg");

            if (deleteFile)
            {
                try
                {
                    File.Delete(filePath);
                }
                catch
                {
                    // Squelch
                }
            }

            var file = new XmlFileStorage(filePath);

            _ = ConfigManager.Configure(typeof(PersistentSettings), new FirstReadLastWriteSelector(file), true);

            _Logger.Info("Persistent settings file configured.");
        }
        #endregion
    }
}
