/*
 * Wraps the battery BIOS interface and the persisted BMU state. One BIOS interface object is
 * cached after its first successful initialization, and most read paths initialize it on demand.
 * Raw BMU bytes are read from hardware at most once per configured day interval and cached in
 * persistent settings as a space-separated hex string. GetBMUDataTableDiffs turns that string into
 * eight tables, compares them with the stored previous tables, and persists both the new tables
 * and the diffs. A machine environment variable can replace the hardware read with text files from
 * a test directory.
 */
using Torritix.Obviria.Logger;
using LorveVan;
using RalveZa.Contract;
using RalveZa.Contract.Battery;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.Battery.BiosInterface;
using RalveZa.Plugin.Battery.BmuDataProcessing;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Windows.Forms;

namespace RalveZa.Plugin.Battery
{

    /// <summary>
    /// Handles all communication with the battery hardware.
    /// </summary>
    public class BatteryController : IBatteryController
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(Battery));

        /// <summary>
        /// Lock to prevent dumping battery data from re-entering the method while waiting.
        /// </summary>
        private static readonly object _Locker = new object();

        /// <summary>
        /// Lock to prevent reading battery data multiple times while waiting.
        /// </summary>
        private static readonly object _BMULocker = new object();

        /// <summary>
        /// Battery interface
        /// </summary>
        public IBiosInterface _Battery;

        /// <summary>
        /// Test decision container.
        /// </summary>
        private string fileToUseThisSession = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="BatteryController" /> class.
        /// </summary>
        public BatteryController()
        {
        }

        /// <summary>
        /// Battery's default constructor uses this instance, so the cached _Battery and the chosen
        /// test-file pattern are shared among all its users.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static BatteryController Instance => Lazy.Value;

        /// <summary>
        /// Lazy with its default thread-safety mode creates exactly one controller on first access,
        /// even under concurrent calls.
        /// </summary>
        private static Lazy<BatteryController> Lazy { get; } = new Lazy<BatteryController>(() => new BatteryController());

        /// <inheritdoc/>
        public bool Initialize()
        {
            // Any exception while creating or initializing the interface clears the cached
            // reference, so a later call starts from scratch, and false is reported.
            try
            {
                return InitializeBatteryBiosInterface();
            }
            catch (Exception d)
            {
                _Battery = null;
                _Logger.Error("Initialize: Failed to initialize Battery IO commands", d);
            }

            return false;
        }

        /// <inheritdoc/>
        public void Uninitialize()
        {
            try
            {
                // There is nothing to release if initialization never succeeded. Errors are
                // logged, not thrown, so deactivation continues.
                if (_Battery != null)
                {
                    _Battery.Uninitalize();
                }
            }
            catch (Exception d)
            {
                _Logger.Error("Initialize: Failed to Uninitialize Battery IO commands", d);
            }
        }

        /// <summary>
        /// Determines if there are battery modules in the machine.
        /// </summary>
        /// <returns> True if battery is supported and found, False otherwise. </returns>
        public bool BatteryExisted()
        {
            try
            {
                // Only the exact values NoSystemBattery and Unknown count as no battery. Any other
                // flag combination, such as High or Charging, counts as present.
                BatteryChargeStatus batteryStatus = SystemInformation.PowerStatus.BatteryChargeStatus;
                if (batteryStatus == BatteryChargeStatus.NoSystemBattery)
                {
                    _Logger.Warn("No system battery exists on current machine");
                    return false;
                }
                else if (batteryStatus == BatteryChargeStatus.Unknown)
                {
                    _Logger.Warn("Unknown battery status");
                    return false;
                }
                else
                {
                    _Logger.Info($"Battery is currently in charging status: {batteryStatus}");
                }

                return true;
            }
            catch (Exception hwEx)
            {
                _Logger.Error("BatteryController BatteryExisted: Exception: ", hwEx);
                return false;
            }
        }

        /// <inheritdoc/>
        public bool BmuSupported()
        {
            try
            {
                // A Timeout of TimeSpan.MaxValue lets the class fetch wait without limit.
                var getOptions = new ObjectGetOptions()
                {
                    Context = null,
                    Timeout = TimeSpan.MaxValue,
                    UseAmendedQualifiers = false,
                };

                var managementOptions = new ConnectionOptions
                {
                    Authentication = AuthenticationLevel.PacketPrivacy,
                    Impersonation = ImpersonationLevel.Impersonate,
                };

                // Connecting to this diagnostics namespace is the first half of the support probe.
                // A connection failure throws and ends in false.
                var scope = new ManagementScope("root\\dcim\\sysman\\diagnostics", managementOptions);
                scope.Connect();
                var options = new ManagementClass(scope, new ManagementPath("LegacyDiags"), getOptions);

                // Support requires exactly one LegacyDiags instance; zero or several instances
                // both give false. Exceptions are logged at debug level only.
                return options.GetInstances().Count == 1;
            }
            catch (Exception e)
            {
                _Logger.Debug("BmuSupported: Failed to check for diagnostic namespace in WMI provider.", e);
            }

            return false;
        }

        /// <inheritdoc/>
        public string[] GetLatestDiffTables()
        {
            // Identical to GetBMUDataTableDiffs, including its side effects on the persisted
            // tables and diffs.
            return GetBMUDataTableDiffs();
        }

        /// <inheritdoc/>
        public bool SetLatestDiffTables(object value)
        {
            _Logger.Info("BatteryController.SetLatestDiffTables not implemented");
            return false;
        }

        /// <inheritdoc/>
        public bool SetOldTable5Data(object value)
        {
            _Logger.Info("BatteryController.SetOldTable5Data not implemented");
            return false;
        }

        /// <inheritdoc/>
        public string GetOldTable5Data()
        {
            // Table 5 as it was before the most recent refresh, saved by GetBMUDataTableDiffs.
            return PersistentSettings.OldTable5Data;
        }

        /// <inheritdoc/>
        public bool SetTable5Data(object value)
        {
            _Logger.Info("BatteryController.SetOldTable5Data not implemented");
            return false;
        }

        /// <inheritdoc/>
        public string GetTable5Data()
        {
            // Table 5 from the most recent refresh.
            return PersistentSettings.LastBMUTable5Data;
        }

        /// <inheritdoc/>
        public bool SetBMUData(object value)
        {
            _Logger.Info("BatteryController.SetBMUData not implemented");
            return false;
        }

        /// <inheritdoc/>
        public string GetBMUData()
        {
            // Goes through GetRawBmuData's interval cache, so it may return stored data instead of
            // reading the battery.
            return GetRawBmuData();
        }

        /// <inheritdoc/>
        public string GetBatman3Version()
        {
            return PersistentSettings.Batman3Version;
        }

        /// <summary>
        /// Gets the current charging mode of system battery.
        /// Returns Unknown if the battery interface cannot be initialized or an error occurs.
        /// </summary>
        /// <returns>The current ChargingMode.</returns>
        public ChargingModes GetChargeMode()
        {
            try
            {
                // Initializes on demand and returns UnknownMode when no interface can be created.
                return InitializeBatteryBiosInterface() ? _Battery.GetChargingMode() : ChargingModes.UnknownMode;
            }
            catch (Exception e)
            {
                _Logger.Error("BatteryController GetChargeMode: Exception: ", e);
            }

            return ChargingModes.UnknownMode;
        }

        /// <summary>
        /// If called with a different charge mode than is current, it will be set
        /// to the new value, using the current start and stop charge limits.
        /// </summary>
        /// <param name="value">New ChargingMode to set.</param>
        /// <returns>Result of setting the charging mode.</returns>
        public Result SetChargeMode(object value)
        {
            // value must be a boxed ChargingModes. Any other type makes the cast throw, and the
            // catch turns that into BatteryFailedToSetChargeMode.
            try
            {
                if (!InitializeBatteryBiosInterface())
                {
                    return new FailResult(FailCode.BatteryBiosInterfaceInitializationFailed);
                }

                BatteryProperties properties = _Battery.GetProperties();
                if (Equals(properties, null))
                {
                    _Logger.Info("BatteryController: Battery: " + _Battery.Location() + " Has no properties data to dump");
                    return new FailResult(FailCode.BatteryFailedToGetBatteryProperties);
                }

                // Advanced, ExpressCharge and DisabledLl each block any change with their own fail
                // code, checked before the interface is asked to write.
                if (properties.ChargingMode == ChargingModes.AdvancedChargingMode)
                {
                    _Logger.Info($"Cannot change charge mode from {properties.ChargingMode} to {((ChargingModes)value)}");
                    return new FailResult(FailCode.BatteryCannotChangeChargeModeFromAdvancedChargeMode);
                }
                if (properties.ChargingMode == ChargingModes.ExpressCharge)
                {
                    _Logger.Info($"Cannot change charge mode from {properties.ChargingMode} to {((ChargingModes)value)}");
                    return new FailResult(FailCode.ExpressChargeMode);
                }
                if (properties.ChargingMode == ChargingModes.DisabledLl)
                {
                    _Logger.Info($"Cannot change charge mode from {properties.ChargingMode} to {((ChargingModes)value)}");
                    return new FailResult(FailCode.DisabledLlChargeMode);
                }
                // The current start and stop limits are passed back unchanged, so only the mode
                // changes. Success is reported as Pending; a false from the interface falls
                // through to BatteryFailedToSetChargeMode.
                if (_Battery.SetChargingMode((ChargingModes)value, properties.CurrentStartChargeLimit, properties.CurrentStopChargeLimit))
                {
                    _Logger.Info($"{nameof(BatteryController)}:Set charge mode from {properties.ChargingMode} to {((ChargingModes)value)} ");

                    return SettingsChangeResult.Success(ValueSetState.Pending);
                }
            }
            catch (Exception e)
            {
                _Logger.Error("BatteryController Exception occurs while setting charge mode: ", e);
            }

            return new FailResult(FailCode.BatteryFailedToSetChargeMode);
        }

        [SuppressMessage("SA1600", "SA1600", Justification = "Placeholder")]
        public bool SetBatteryFailure()
        {
            _Logger.Info("BatteryController.SetBatteryFailure not implemented");
            return false;
        }

        /// <inheritdoc/>
        public string GetEPPID()
        {
            try
            {
                // Returns an empty string when the interface cannot be initialized or an exception
                // is raised.
                return InitializeBatteryBiosInterface() ? _Battery?.BatteryEPPID() : string.Empty;
            }
            catch (Exception e)
            {
                _Logger.Error("BatteryController GetEPPID: Exception: ", e);
            }

            return string.Empty;
        }

        /// <inheritdoc/>
        public bool SetEPPID(object value)
        {
            _Logger.Info("BatteryController.SetEPPID not implemented");
            return false;
        }

        [SuppressMessage("SA1600", "SA1600", Justification = "Placeholder")]
        public bool SetBMUDataTableDiffs(object value)
        {
            _Logger.Info("BatteryController.GetBMUDataTableDiffs not implemented");
            return false;
        }

        /// <inheritdoc/>
        public string[] GetBMUDataTableDiffs()
        {
            // Starts from the diffs saved by an earlier run, so a call that finds no new data
            // still returns them. The result stays null while BMUTable1Diffs is empty.
            string[] diffTables = null;

            if (PersistentSettings.BMUTable1Diffs != string.Empty)
            {
                diffTables = new string[]
                {
            PersistentSettings.BMUTable1Diffs,
            PersistentSettings.BMUTable2Diffs,
            PersistentSettings.BMUTable3aDiffs,
            PersistentSettings.BMUTable3bDiffs,
            PersistentSettings.BMUTable4aDiffs,
            PersistentSettings.BMUTable4bDiffs,
            PersistentSettings.BMUTable5Diffs,
            PersistentSettings.BMUTable6Diffs,
                };
            }

            // Serialises the read, compare and store sequence, so concurrent callers cannot
            // interleave updates to the persisted tables.
            lock (_Locker)
            {
                List<string> latest = null;

                // Tables are in the fixed order 1, 2, 3a, 3b, 4a, 4b, 5, 6. The latest and diff
                // results use the same order, at indexes 0 to 7.
                string[] prev = new string[]
                {
                PersistentSettings.LastBMUTable1Data,
                PersistentSettings.LastBMUTable2Data,
                PersistentSettings.LastBMUTable3aData,
                PersistentSettings.LastBMUTable3bData,
                PersistentSettings.LastBMUTable4aData,
                PersistentSettings.LastBMUTable4bData,
                PersistentSettings.LastBMUTable5Data,
                PersistentSettings.LastBMUTable6Data,
                };

                string bmuString = string.Empty;

                // A test file, when one is found, replaces the hardware read entirely.
                if ((bmuString = CheckForTestMode()) == string.Empty)
                {
                    bmuString = GetRawBmuData();
                }

                // Indicate that we've already read and processed the new data.
                if (bmuString == PersistentSettings.LastBMUDataProcessed || bmuString == string.Empty)
                {
                    return diffTables;
                }

                // The string is marked as processed before parsing, so if GetTableDiffs throws,
                // the same data is skipped on later calls rather than parsed again.
                PersistentSettings.LastBMUDataProcessed = bmuString;

                List<string> tableDiffs = new List<string>();
                // Calls for parsing BMU data, creating BMU tables, and determining if the tables differ from
                // the previous tables.
                BmuDataTransform.GetTableDiffs(bmuString, prev.ToList(), out latest, out tableDiffs);
                // Fresh diffs replace the earlier ones only when the transform returns them;
                // otherwise the previously stored diffs remain.
                if (tableDiffs != null)
                {
                    diffTables = tableDiffs.ToArray();
                }

                if (latest != null)
                {
                    // The current table 5 is kept as the old table before it is overwritten;
                    // GetOldTable5Data returns it. latest must hold at least eight entries.
                    PersistentSettings.OldTable5Data = PersistentSettings.LastBMUTable5Data;
                    PersistentSettings.LastBMUTable1Data = latest[0];
                    PersistentSettings.LastBMUTable2Data = latest[1];
                    PersistentSettings.LastBMUTable3aData = latest[2];
                    PersistentSettings.LastBMUTable3bData = latest[3];
                    PersistentSettings.LastBMUTable4aData = latest[4];
                    PersistentSettings.LastBMUTable4bData = latest[5];
                    PersistentSettings.LastBMUTable5Data = latest[6];
                    PersistentSettings.LastBMUTable6Data = latest[7];
                }

                // Persisting needs at least eight entries, whether diffTables came from the
                // transform or from storage.
                if (diffTables != null)
                {
                    PersistentSettings.BMUTable1Diffs = diffTables[0];
                    PersistentSettings.BMUTable2Diffs = diffTables[1];
                    PersistentSettings.BMUTable3aDiffs = diffTables[2];
                    PersistentSettings.BMUTable3bDiffs = diffTables[3];
                    PersistentSettings.BMUTable4aDiffs = diffTables[4];
                    PersistentSettings.BMUTable4bDiffs = diffTables[5];
                    PersistentSettings.BMUTable5Diffs = diffTables[6];
                    PersistentSettings.BMUTable6Diffs = diffTables[7];
                }
            }

            return diffTables;
        }

        /// <inheritdoc/>
        public string GetRawBmuData()
        {
            var output = string.Empty;
            lock (_BMULocker)
            {
                try
                {
                    // return the cached data while still within the scan interval
                    if (DateTime.Now < PersistentSettings.LastBmuReadTime.Value.AddDays(BatteryConfig.PeriodicScanDayInterval))
                    {
                        return PersistentSettings.LastRawBMUData;
                    }

                    // The read time is stored as midnight today before the hardware is read. A
                    // failed initialization or an empty dump therefore still waits a full
                    // interval, and the old cached string is returned until then.
                    PersistentSettings.LastBmuReadTime = DateTime.Today;

                    if (!InitializeBatteryBiosInterface())
                    {
                        return string.Empty;
                    }

                    // Data dump
                    if (_Battery.BatteryCheckForAnalytics())
                    {
                        var data = _Battery.BatteryGetAnalyticsInfo();
                        if (data != null && data.Length != 0)
                        {
                            var sb = new StringBuilder();
                            // Each byte becomes two uppercase hex digits followed by a space; for
                            // example, bytes 0x0A and 0xFF give "0A FF " with a trailing space.
                            for (var i = 0; i < data.Length; i++)
                            {
                                sb.Append(data[i].ToString("X2"));
                                sb.Append(" ");
                            }

                            output = sb.ToString();
                            // Only a non-empty dump updates the cache. Otherwise output stays
                            // empty for this call.
                            PersistentSettings.LastRawBMUData = output;
                        }
                        else
                        {
                            _Logger.Info("BatteryController: Battery: " + _Battery.Location() + " Has no BMU data to dump");
                        }
                    }
                    else
                    {
                        _Logger.Info("BatteryController: Battery: " + _Battery.Location() + "has no analytics");
                    }
                }
                catch (Exception e)
                {
                    _Logger.Error("BatteryController GetRawBmuData: Exception: ", e);
                }
            }

            return output;
        }

        /// <summary>
        /// Check for the test mode machine environment variable.
        /// If set, this function reads the file in the BatteryTest directory that, if exists, is to be used instead of the bms data.
        /// </summary>
        /// <returns>contents of the test file (if exists) or string.empty</returns>
        private string CheckForTestMode()
        {
            string output = string.Empty;
            // A machine-level variable; any non-empty value turns test mode on.
            var runningMode = Environment.GetEnvironmentVariable("BatteryTestMode", EnvironmentVariableTarget.Machine);

            if (!string.IsNullOrEmpty(runningMode))
            {
                try
                {
                    DirectoryInfo batteryTestFilesDir = new DirectoryInfo(ApplicationData.GetLocalPathName("BatteryTest"));
                    if (Directory.Exists(batteryTestFilesDir.FullName))
                    {
                        // The before or after pattern is chosen on the first call in this
                        // controller's lifetime and reused for every later call.
                        if (fileToUseThisSession == string.Empty)
                        {
                            int periodicScanDayInterval = BatteryConfig.PeriodicScanDayInterval;
                            // The before pattern is used if the last test-file read is within the
                            // scan interval, and the after pattern otherwise. The read time is
                            // updated on every call, so the choice depends on the gap since the
                            // previous session's last read.
                            if (DateTime.Now < PersistentSettings.BatteryTestFileReadTime.Value.AddDays(periodicScanDayInterval))
                            {
                                fileToUseThisSession = "*before*.txt";
                            }
                            else
                            {
                                fileToUseThisSession = "*after*.txt";
                            }
                        }

                        FileInfo[] files = batteryTestFilesDir.GetFiles(fileToUseThisSession);
                        PersistentSettings.BatteryTestFileReadTime = DateTime.Now;

                        // With several matches, the first file returned is used. With none, output
                        // stays empty and the caller falls back to the hardware read.
                        if (files.Length > 0)
                        {
                            output = File.ReadAllText(files[0].FullName);
                        }
                    }
                }
                catch (Exception e) { _Logger.Error("BatteryController: CheckForTestMode exception: ", e); }
            }

            return output;
        }

        /// <summary>
        /// Caches the first interface whose Initialize succeeds. A failed instance is discarded, so
        /// the next call tries a new one.
        /// </summary>
        private bool InitializeBatteryBiosInterface()
        {
            if (_Battery != null)
            {
                return true;
            }

            IBiosInterface battery = new BiosInterface.BiosInterface();
            if (!battery.Initialize())
            {
                return false;
            }

            _Battery = battery;
            return true;
        }
    }
}
