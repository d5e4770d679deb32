/*
 * Gates battery features on hardware checks and sends battery diagnostic telemetry. On start it
 * binds the persistent settings type to an XML file, and recreates the file if the first attempt
 * throws. On activation it runs a chain of checks in a fixed order: chassis, battery presence,
 * BIOS interface initialization, then BMU support. The first failing check records the plugin
 * state and stops the chain. When BMU is supported, it sends BMU telemetry once per configured day
 * interval, and it seeds the table diffs through the controller if no table data has been stored
 * yet. The controller and system-info dependencies can be injected; by default the controller is
 * the shared singleton.
 */
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Selector;
using Torritix.Obviria.Configuration.Storage;
using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Settings;
using LorveVan;
using RalveZa.Contract;
using RalveZa.Contract.Battery;
using RalveZa.Contract.Common;
using RalveZa.Contract.Telemetry;
using System;
using System.Management;

namespace RalveZa.Plugin.Battery
{
    [PluginInfo(Name = "Battery", Version = "1.0", Id = "D7880DA4-F938-4474-85E2-51D699494236", Description = "Battery Plugin.")]
    public sealed class Battery : Plugin<Battery>, IBattery
    {
        /// <summary>
        /// Used for battery presence, BIOS interface setup and BMU reads. The default constructor
        /// passes BatteryController.Instance, so this controller's cached interface and state are
        /// shared with every other user of that instance.
        /// </summary>
        private readonly IBatteryController _BatteryController = null;
        private readonly ISystemInfo _SystemInfo = null;


        /// <summary>
        /// Wires the production dependencies. The three-argument overload accepts substitutes for
        /// both.
        /// </summary>
        public Battery(IAgent agent) : this(agent, BatteryController.Instance, new SystemInfo())
        {
        }

        public Battery(IAgent agent, IBatteryController batteryController, ISystemInfo systemInfo) : base(agent)
        {
            _BatteryController = batteryController;
            _SystemInfo = systemInfo;
        }

        /// <summary>
        /// Persistent settings must be bound before activation, because CheckDependencies reads
        /// LastProcessTime and LastBMUTable1Data. Nothing in this class sets the flag to true.
        /// </summary>
        protected override void OnStart()
        {
            if (!PersistentSettingsFileConfigured)
            {
                ConfigurePersistentSettingsFile();
            }
        }

        protected override void OnStop()
        {
        }

        /// <summary>
        /// The result of the dependency checks is recorded in PluginStateInfo rather than used
        /// here, so both settings handlers are attached even when a check fails.
        /// </summary>
        protected override void OnActivate()
        {
            CheckDependencies();
            PluginSettings.ValueChanging += PluginSettings_ValueChanging;
            PluginSettings.ValueChanged += PluginSettings_ValueChanged;
        }

        /// <summary>
        /// Reverses OnActivate: it releases the BIOS interface through the controller and detaches
        /// the two handlers added there.
        /// </summary>
        protected override void OnDeactivate()
        {
            _BatteryController.Uninitialize();
            PluginSettings.ValueChanging -= PluginSettings_ValueChanging;
            PluginSettings.ValueChanged -= PluginSettings_ValueChanged;
        }

        /// <summary>
        /// BatteryConfig supplies PeriodicScanDayInterval, which sets both the telemetry interval
        /// and the raw BMU read interval.
        /// </summary>
        protected override IConfigurationHandler CreateConfigurationHandler()
        {
            return new ConfigurationHandler<BatteryConfig>();
        }

        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[]
            {
                new ProxySettingsHandler(ProxySettings.ItemArray)
            };
        }

        private void PluginSettings_ValueChanging(object sender, ValueChangingEventArgs e)
        {
        }

        private void PluginSettings_ValueChanged(object sender, ValueChangedEventArgs e)
        {
        }

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(Battery));
        /// <summary>
        /// Static flag that OnStart consults; it starts out false.
        /// </summary>
        internal static bool PersistentSettingsFileConfigured = false;
        /// <summary>
        /// Returns true once the BIOS interface is usable, even when BMU is not supported.
        /// Initialize is attempted only after the chassis and presence checks pass, and BMU is
        /// queried only after Initialize succeeds. A missing battery is a soft dependency failure,
        /// while an unsupported chassis or a failed initialization is a hard one.
        /// </summary>
        public bool CheckDependencies()
        {
            if (!_SystemInfo.CanContainBattery())
            {
                _Logger.Info("Battery: Unsupported chassis type");
                PluginStateInfo =
                    PluginStateInfo.HardDependencyFailure(
                        DependencyFailCode.BatteryUnsupportedChassisType);
                return false;
            }

            if (!_BatteryController.BatteryExisted())
            {
                _Logger.Info("Battery: Unable to find battery");
                PluginStateInfo =
                    PluginStateInfo.SoftDependencyFailure(
                        DependencyFailCode.BatteryNotFound);
                return false;
            }

            if (!_BatteryController.Initialize())
            {
                _Logger.Info("Battery: Unable to initialize battery BIOS interface");
                PluginStateInfo =
                    PluginStateInfo.HardDependencyFailure(
                        DependencyFailCode.BatteryBiosInterfaceInitializationFailure);
                return false;
            }

            if (!_BatteryController.BmuSupported())
            {
                // This branch has no interval, so the failure event is sent on every dependency
                // check that finds BMU unsupported.
                SendBmuTelemetry(false);
                _Logger.Info("Battery: BMU diags interface not supported.");
            }
            else
            {
                // Check if it's time to read BMU for periodic analytics.
                int periodicScanDayInterval = BatteryConfig.PeriodicScanDayInterval;
                // Example: with the default interval of 7 and LastProcessTime on day D, telemetry
                // goes out on the first check at or after D+7. The timestamp is stored before
                // sending, and SendBmuTelemetry swallows its errors, so a failed send still waits
                // the full interval.
                if (DateTime.Now >= PersistentSettings.LastProcessTime.Value.AddDays(periodicScanDayInterval))
                {
                    PersistentSettings.LastProcessTime = DateTime.Now;
                    SendBmuTelemetry(true);
                }

                // If we don't have BMU data, then it's safe to assume that we haven't processed BMU table diffs yet.
                if (PersistentSettings.LastBMUTable1Data == string.Empty)
                {
                    _BatteryController.GetBMUDataTableDiffs();
                }
            }
            return true;
        }
        /// <summary>
        /// Configures the persistent settings file.
        /// </summary>
        internal static void ConfigurePersistentSettingsFile()
        {
            // If binding to the existing file throws, the file is deleted and binding is retried
            // once. Previously stored values are lost, and an exception from the retry reaches the
            // caller.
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

        internal static void ConfigureFile(bool deleteFile)
        {
            // Fixed file name, placed under the application's local data path.
            string persistentSettingFilePath = ApplicationData.GetLocalPathName("Battery.cfg");
            if (deleteFile)
            {
                System.IO.File.Delete(persistentSettingFilePath);
            }
            XmlFileStorage configFileStorage = new XmlFileStorage(persistentSettingFilePath);
            // Binds PersistentSettings to this XML storage. Every PersistentSettings read and
            // write in the plugin and the controller depends on this having run.
            ConfigManager.Configure(
                typeof(PersistentSettings),
                new FirstReadLastWriteSelector(
                    configFileStorage),
                    true);
            _Logger.Info("Persistent settings file configured.");
        }

        /// <summary>
        /// With supported true, it sends the BIOS version, the ePPID and the raw BMU hex string.
        /// Otherwise it sends a failure event carrying only the BIOS version, and sends nothing at
        /// all when that version is empty. Errors from WMI, the controller or telemetry are logged
        /// and swallowed, so CheckDependencies is never interrupted.
        /// </summary>
        private void SendBmuTelemetry(bool supported)
        {
            try
            {
                var biosVersion = GetBiosVersion();
                if (supported)
                {
                    var data = new ComplexEvent(
                    new EventTag("SmartPower-BMU"),
                    new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>()
                    {
                    new System.Collections.Generic.KeyValuePair<string, string>("BIOS", biosVersion),
                    new System.Collections.Generic.KeyValuePair<string, string>("ePPID", _BatteryController.GetEPPID()),
                    new System.Collections.Generic.KeyValuePair<string, string>("BMUData", _BatteryController.GetRawBmuData()),
                    });

                    // The null-conditional calls skip the send silently when there is no command
                    // router or no telemetry service.
                    CommandRouter?.Get<ITelemetry>()?.Send(data);
                }
                else if (!string.IsNullOrEmpty(biosVersion))
                {
                    var data = new ComplexEvent(
                    new EventTag("BMUFailure"),
                    new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>()
                    {
                    new System.Collections.Generic.KeyValuePair<string, string>("BIOS", biosVersion),
                    });

                    CommandRouter?.Get<ITelemetry>()?.Send(data);
                }
            }
            catch (Exception e)
            {
                _Logger.Error("Battery: Unable to send telemetry", e);
            }
        }

        /// <summary>
        /// Reads SMBIOSBIOSVersion from the Win32_BIOS WMI class. If there are several instances
        /// the last one wins; if there are none the result is string.Empty. A null property throws,
        /// and the caller's catch absorbs it.
        /// </summary>
        private static string GetBiosVersion()
        {
            var version = string.Empty;

            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS"))
            {
                foreach (ManagementObject wmi in searcher.Get())
                {
                    version = wmi["SMBIOSBIOSVersion"].ToString();
                }
            }

            return version;
        }
    }
    /// <summary>
    /// SystemInfo is responsible for
    /// providing mechanism to check if
    /// chassis could contain battery.
    /// </summary>
    public class SystemInfo : ISystemInfo
    {
        /// <summary>
        /// Determines if chassis can contain battery
        /// </summary>
        /// <returns>
        /// Returns boolean to indicate whether the platform supports battery
        /// Returns true if it could, false otherwise
        /// </returns>
        public bool CanContainBattery()
        {
            // Wraps the static chassis check behind ISystemInfo, which Battery takes through its
            // constructor.
            return LorveVan.SystemInfo.CanContainBattery();
        }
    }
}
