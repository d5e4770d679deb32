/*
 * Runs the dynamic charge feature. Start reads the BMU table diffs from the settings service and
 * rewrites MLFile.csv with a header and one feature row. It then checks the signature of DNN.exe,
 * runs it through ILogonUser with the feature file and four model files, and maps its exit code 0,
 * 1 or 2 to a charging mode. SetChargingMode applies a mode by writing IBattery.ChargeMode,
 * sending telemetry and a performance feed entry, and recording it in PersistentSettings.
 * PersistentSettings.lastChargingModeSet lets Start tell whether the user changed the mode since
 * the last automatic change, in which case a toast asks for approval instead. Exceptions inside
 * Start and SetChargingMode are caught, logged and turned into FailResults.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Extension;
using LorveVan;
using RalveZa.Contract;
using RalveZa.Contract.Battery;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Telemetry;
using RalveZa.Contract.Toast;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Logger;

namespace RalveZa.Plugin.DynamicCharge
{
    /// <summary>
    /// Interface for a Dynamic Charge Controller
    /// </summary>
    public interface IDynamicChargeController
    {
        /// <summary>
        /// Execute the feature's logic.
        /// Perhaps starts a background execution
        /// </summary>
        /// <returns>In many cases, it can just always return a SuccessResult</returns>
        Result Start();

        /// <summary>
        /// Shut off the feature.
        /// Useful to stop a background execution that was triggered with <see cref="Start" />
        /// </summary>
        /// <returns>Always returns TRUE</returns>
        bool Stop();

        /// <summary>
        /// Writes the given mode to the IBattery.ChargeMode setting; Start also calls it with the
        /// mode chosen from DNN.exe's exit code.
        /// </summary>
        Result SetChargingMode(ChargingModes chargeMode);
    }

    /// <summary>
    /// Controller class for Dynamic Charge.
    /// </summary>
    public sealed class DynamicChargeController : IDynamicChargeController
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, thread-safely, on first use
        /// of Instance; the public constructor still allows other instances to be built.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private static Lazy<DynamicChargeController> Lazy { get; } = new Lazy<DynamicChargeController>(() => new DynamicChargeController());
        /// <summary>
        /// Retrieves the single instance of DynamicChargeController.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static DynamicChargeController Instance => Lazy.Value;

        // Exposing these objects greatly simplifies unit testing
        public ILogonUser _LogonUser;

        /// <summary>
        /// friendlyName, contract and the four toast strings below are passed unchanged to the
        /// toast template and its buttons in PromptUserForApproval.
        /// </summary>
        string friendlyName = "DynamicChargeModeChangeRequest";
        string contract = "IDynamicCharge";

        string toastTitle = "Toast_DynamicCharge_ChargeMode_Title";
        string toastDescription = "Toast_DynamicCharge_ChargeMode_Description";
        string yesButtonText = "Toast_DynamicCharge_ChargeMode_Button1";
        string noButtonText = "Toast_DynamicCharge_ChargeMode_Button2";

        /// <summary>
        /// Static, so every instance logs through the same logger, named after the DynamicCharge
        /// type.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(DynamicCharge));

        /// <summary>
        /// Per-user output folder for MLFile.csv, separate from the install folder that holds
        /// DNN.exe and its model files.
        /// </summary>
        private static readonly string _PluginLocalFolder = Path.Combine(ApplicationData.LocalFolder, "DynamicCharge");
        private static readonly string _PluginInstallFolder = Path.Combine(ApplicationData.InstallFolder, "Plugins", "DynamicCharge");
        private static readonly string _DnnExeLocation = Path.Combine(_PluginInstallFolder, "DNN.exe");

        /// <summary>
        /// In order to be testable, this library is messy. It means that we need Lazy loading for the sole instance.
        /// </summary>
        public DynamicChargeController()
        {
            // Default launcher; since it is a public field, it can be replaced with another
            // ILogonUser after construction and before Start runs DNN.exe.
            _LogonUser = new LogonUser();
        }

        /// <summary>
        /// Returns success without touching the mode when no table diffs are available or the user
        /// already has the recommended mode. Otherwise the result is the first failure met, or the
        /// result of SetChargingMode.
        /// </summary>
        public Result Start()
        {
            string[] tableDiffs = null;

            try
            {
                // A null array skips every step below and falls through to SuccessResult.
                tableDiffs = GetBMUDataTableDiffs();
                if (tableDiffs != null)
                {
                    // Create the directories if needed
                    Directory.CreateDirectory(_PluginLocalFolder);
                    var mlFilePath = Path.Combine(_PluginLocalFolder, "MLFile.csv");

                    // Delete the existing file if it exists
                    File.Delete(mlFilePath);

                    // Write the headers for a new file
                    string headers = "dc_time,true_dc_time,ac_time,batt_time,discharge_events,charge_events,ac_sessions,dc_sessions,time_in_rest,time_in_fastcharge,time_in_stdcharge,time_in_topoff,time_in_NVDC,dc_events_gt_3hrs,discharge_events_end_below_5pct,discharge_events_end_below_30pct,discharge_cycles_start_below_60pct\n";
                    // WriteAllText replaces any content, and the StreamWriter below opens in
                    // append mode, so the feature row follows this header line.
                    File.WriteAllText(mlFilePath, headers);

                    // Write to the ML output file
                    using (StreamWriter mlFileStream = new StreamWriter(mlFilePath, true))
                    {
                        // A false return from WriteChargingInformation aborts before DNN.exe runs.
                        // The using block also closes the file before DNN.exe is launched with its
                        // path.
                        ChargingModeProcessing chargingModeProcessing = new ChargingModeProcessing();

                        // The version string is passed on so the feature code can pick the table
                        // layout; a value that isn't a string makes the cast throw, ending in
                        // DynamicChargeFailedToStart.
                        string BMUVersion = (string)Plugin<DynamicCharge>.Instance.CommandRouter.Get<ISettings>().GetValue((SettingsName)"IBattery.Batman3Version");
                        bool writeCharingInfoResult = chargingModeProcessing.WriteChargingInformation(tableDiffs.ToList(), mlFileStream, BMUVersion);
                        if (!writeCharingInfoResult)
                        {
                            _Logger.Error("DynamicChargeController: Unable to get charging information and write it to MLFile.csv");
                            return new FailResult(FailCode.DynamicChargeFailedToWriteChargingInformation);
                        }
                    }

                    // Ensure the DNN.exe signer
                    if (File.Exists(_DnnExeLocation))
                    {
                        try
                        {
                            // Building and disposing the reference serves only as a signature
                            // check. An AuthenticationException rejects DNN.exe, while any other
                            // exception reaches the outer catch.
                            using (new UnmanagedDllReference(_DnnExeLocation))
                            { ; }
                        }
                        catch (System.Security.Authentication.AuthenticationException e)
                        {
                            _Logger.Fatal($"DynamicChargeController: No valid signature found on {_DnnExeLocation}", e);
                            return new FailResult(FailCode.DynamicChargeDnnExecutableIsNotTorritixSigned);
                        }

                        // Build the arguments to the app
                        string processArgs = GetProcessArgs(mlFilePath);

                        // Execute the ML application
                        int DNNResultCode = _LogonUser.LaunchProcess(_DnnExeLocation, processArgs, true);

                        // The only valid return codes are 0,1, and 2, because of the max pool layer
                        if (DNNResultCode < 0 || DNNResultCode > 2)
                        {
                            // Any exit code outside 0–2, for example -1 or 3, stops here before
                            // lastChargingModeDetected or the charge mode is touched.
                            _Logger.Error($"{nameof(DynamicChargeController)}: DNN.exe failed with error code: {DNNResultCode}");
                            return new FailResult(FailCode.DynamicChargeDnnExecutionError);
                        }

                        // Save DC status to Persistent settings
                        PersistentSettings.lastChargingModeDetected = MapMlResponseToChargingModes(DNNResultCode);

                        // lastChargingModeSet stays at its default, UnknownMode, until
                        // SetChargingMode succeeds once; until then the recommended mode is
                        // applied at once without looking at the current mode.
                        if ((ChargingModes)PersistentSettings.lastChargingModeSet != ChargingModes.UnknownMode)
                        {
                            // Check if current charge mode is different than ML recommended mode
                            var settings = Plugin<DynamicCharge>.Instance.CommandRouter.Get<ISettings>();
                            if (settings == null)
                            {
                                return new FailResult(FailCode.DynamicChargeFailedToGetChargeMode);
                            }
                            // Reads the mode the battery setting holds now, to compare with the
                            // mode this controller last set.
                            var currentChargeMode = (ChargingModes)settings.GetValue(new SettingsName("IBattery.ChargeMode"));

                            // If user changed mode to something other than what we set, ask user for approval
                            if (currentChargeMode != (ChargingModes)PersistentSettings.lastChargingModeSet)
                            {
                                // The user chose a different mode since the last automatic change,
                                // so nothing is changed now. The toast asks instead, and whether
                                // it could be shown does not alter the SuccessResult returned.
                                PromptUserForApproval();
                                // Give back synchronous response to caller
                                return new SuccessResult();
                            }
                            else
                            {
                                // The user still has the mode last set here, so the mode is
                                // switched only if the model now recommends another one; if it
                                // matches, execution falls through to SuccessResult.
                                if (currentChargeMode != MapMlResponseToChargingModes(DNNResultCode))
                                {
                                    ChargingModes chargingMode = MapMlResponseToChargingModes(DNNResultCode);
                                    return SetChargingMode(chargingMode);
                                }
                            }
                        }
                        else
                        {
                            ChargingModes chargingMode = MapMlResponseToChargingModes(DNNResultCode);
                            return SetChargingMode(chargingMode);
                        }
                    }
                    else
                    {
                        // No recommendation can be made without DNN.exe, though MLFile.csv has
                        // already been written by this point.
                        _Logger.Error("DynamicChargeController: Unable to find DNN.exe");
                        return new FailResult(FailCode.DynamicChargeDnnExecutableNotFound);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any unexpected exception, such as a missing settings service or a failed cast
                // above, is reported with this one fail code.
                _Logger.Error("DynamicChargeController: Failed to start", ex);
                return new FailResult(FailCode.DynamicChargeFailedToStart);
            }

            return new SuccessResult();
        }

        /// <summary>
        /// Intended to be triggered when the feature is disabled
        /// </summary>
        public bool Stop()
        {
            // Nothing is started in the background, so there is nothing to stop.
            return true;
        }

        /// <summary>
        /// Writes the requested mode to IBattery.ChargeMode. Only if that write succeeds does it
        /// send telemetry, store the mode as lastChargingModeSet and log a performance feed entry;
        /// a failed write stores nothing.
        /// </summary>
        public Result SetChargingMode(ChargingModes chargeMode)
        {
            try
            {
                // Round-tripping through Enum.Parse yields the mode's name text for logs and
                // telemetry; for a value with no enum name, both steps give its number as text.
                var newChargeMode = Enum.Parse(typeof(ChargingModes), chargeMode.ToString()).ToString();

                var settings = Plugin<DynamicCharge>.Instance.CommandRouter.Get<ISettings>();
                if (settings == null)
                {
                    return new FailResult(FailCode.DynamicChargeFailedToSetChargeMode);
                }

                // The old mode is read before the write so telemetry can report the change;
                // SendTelemetry skips it when the two names match.
                var oldChargeMode = (ChargingModes)settings.GetValue(new SettingsName("IBattery.ChargeMode"));
                var oldChargeStatus = Enum.Parse(typeof(ChargingModes), oldChargeMode.ToString()).ToString();

                var result = settings.SetValue(new SettingsName("IBattery.ChargeMode"), chargeMode);
                if (result.IsSucceeded())
                {
                    // Telemetry is sent before lastChargingModeSet is updated, and its errors are
                    // caught inside SendTelemetry, so they cannot fail the mode change.
                    SendTelemetry(oldChargeStatus, newChargeMode);

                    PersistentSettings.lastChargingModeSet = chargeMode;
                    _Logger.Info("DynamicChargeController: Set charging mode to: " + newChargeMode);

                    // Send performance feed
                    string activityId = "PerfFeed_Power_ChangeToStandard";
                    // Standard text is the default, so any mode other than ExpressCharge and
                    // PredominatelyAcUse, UnknownMode included, is reported as a change to
                    // Standard.
                    string activityFeedback = "Changed charge profile to Standard, to guarantee runtime on the go";
                    if (chargeMode == ChargingModes.ExpressCharge)
                    {
                        // Change to Express Charge
                        activityId = "PerfFeed_Power_ChangeToExpress";
                        activityFeedback = "Changed charge profile to Express, to guarantee runtime on the go";
                    }
                    else if (chargeMode == ChargingModes.PredominatelyAcUse)
                    {
                        // Change to ACOnly charge
                        activityId = "PerfFeed_Power_ChangeToAC";
                        activityFeedback = "Changed charge profile to AC, to guarantee runtime on the go";
                    }
                    _Logger.Info("Sending Performance feed about charge profile.");
                    _Logger.ActivityNormal(PerformanceFeedStatus.OK, "PerfFeed_Feature_Title_POWER", "POWER", activityId, activityFeedback);
                }
                else
                {
                    _Logger.Error("DynamicChargeController: Unable to Set Charging Mode to:  " + newChargeMode);
                    // Returned as-is, so the caller sees the settings service's own failure rather
                    // than a DynamicCharge fail code.
                    return result;
                }
            }
            catch (Exception e)
            {
                _Logger.Error("DynamicChargeController: SetChargingMode failure", e);
                return new FailResult(FailCode.DynamicChargeFailedToSetChargeMode);
            }

            return new SuccessResult();
        }

        private string[] GetBMUDataTableDiffs()
        {
            var settings = Plugin<DynamicCharge>.Instance.CommandRouter.Get<ISettings>();
            // The cast is direct, so a non-array value throws InvalidCastException and a missing
            // settings service throws NullReferenceException; Start's catch handles both, and a
            // null value is returned as null.
            var tableDiffs = (string[])settings.GetValue((SettingsName)"IBattery.BMUDataTableDiffs");
            return tableDiffs;
        }

        /// <summary>
        /// Maps DNN.exe's exit codes: 0 is ExpressCharge, 1 is PredominatelyAcUse and 2 is
        /// StandardCharge. Any other code yields UnknownMode, which Start does not reach because it
        /// rejects codes outside 0–2.
        /// </summary>
        private ChargingModes MapMlResponseToChargingModes(int mlResponse)
        {
            ChargingModes chargeMode = ChargingModes.UnknownMode;
            switch (mlResponse)
            {
                case 0:
                    chargeMode = ChargingModes.ExpressCharge;
                    break;
                case 1:
                    chargeMode = ChargingModes.PredominatelyAcUse;
                    break;
                case 2:
                    chargeMode = ChargingModes.StandardCharge;
                    break;
            }
            return chargeMode;
        }

        private void PromptUserForApproval()
        {
            // We create a new toast with a random identifier in order to use the time-out property
            // in the toast without blocking the charge mode switching process.
            var template = new GenericToastTemplate(Guid.NewGuid(), friendlyName, contract, toastTitle, toastDescription, false);

            // create the YES button and Action
            var actionYes = ToastAction.ChargeModeYes.ToString();
            // The action string is the enum member name, ChargeModeYes here and ChargeModeNo
            // below.
            template.AddButton(yesButtonText, actionYes);

            // create the NO button and Action
            var actionNo = ToastAction.ChargeModeNo.ToString();
            template.AddButton(noButtonText, actionNo);

            var toastFrmwk = Plugin<DynamicCharge>.Instance.CommandRouter.Get<IToast>();
            var toastNotification = template.ToToast();
            // A failed Add is only logged; it is not retried and the caller is not told.
            var addToastResult = toastFrmwk.Add(toastNotification);
            if (addToastResult != ToastAddRemoveResult.Success)
            {
                _Logger.Error("DynamicChargeController:Failed to send Toast notification for DynamicChargeModeChangeRequest.");
            }
            else
            {
                _Logger.Info("DynamicChargeController:Sent Toast notification for DynamicChargeModeChangeRequest.");
            }
        }

        /// <summary>
        /// Builds the DNN.exe command line: -v, then the quoted paths of dnn-sample.xml, the ML
        /// file, feature_df.csv, l1_wb.csv and l2_wb.csv, all from the install folder except the ML
        /// file. Returns an empty string if the ML file or any model file is missing.
        /// </summary>
        private string GetProcessArgs(string mlFile)
        {
            if (!File.Exists(mlFile))
            {
                return string.Empty;
            }

            DirectoryInfo di = new DirectoryInfo(_PluginInstallFolder);

            // Test existence of required files
            try
            {
                // Config
                FileInfo[] ConfigFile = di.GetFiles("dnn-sample.xml");
                // GetFiles returns an empty array when nothing matches, so First() throws
                // InvalidOperationException. A missing install folder throws
                // DirectoryNotFoundException. The catch below logs either one and the method
                // returns an empty string.
                if (!File.Exists(ConfigFile.First().FullName))
                {
                    return string.Empty;
                }

                // Data
                FileInfo[] ChargePredictionFile = di.GetFiles("feature_df.csv");
                if (!File.Exists(ChargePredictionFile.First().FullName))
                {
                    return string.Empty;
                }

                // L1
                FileInfo[] WeightAndBiasesL1File = di.GetFiles("l1_wb.csv");
                if (!File.Exists(WeightAndBiasesL1File.First().FullName))
                {
                    return string.Empty;
                }

                // L2
                FileInfo[] WeightAndBiasesL2File = di.GetFiles("l2_wb.csv");
                if (!File.Exists(WeightAndBiasesL2File.First().FullName))
                {
                    return string.Empty;
                }

                // Each path is wrapped in quotes, so spaces in the install or local folder paths
                // do not split an argument.
                return $"-v \"{ConfigFile.First().FullName}\" \"{mlFile}\" \"{ChargePredictionFile.First().FullName}\" \"{WeightAndBiasesL1File.First().FullName}\" \"{WeightAndBiasesL2File.First().FullName}\"";
            }
            catch (Exception ex)
            {
                _Logger.Error("Failed to get process arguments", ex);
            }

            return string.Empty;
        }

        private void SendTelemetry(string oldChargeMode, string newChargeMode)
        {
            // Because names are compared rather than modes, setting the mode that is already in
            // place sends no telemetry.
            if (oldChargeMode == newChargeMode)
            {
                return;
            }

            try
            {
                string from = Enum.Parse(typeof(ChargingModes), PersistentSettings.lastChargingModeSet.ToString()).ToString();

                EventTag eventTag = new EventTag("SmartPower-Charge");
                List<KeyValuePair<string, string>> keyValuePairList = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("ValueFrom", oldChargeMode),
                        new KeyValuePair<string, string>("ValueTo", newChargeMode),
                    };
                // The null-conditional calls skip sending, without logging, when the command
                // router or telemetry service is absent.
                Plugin<DynamicCharge>.Instance.CommandRouter?.Get<ITelemetry>()?.Send(new ComplexEvent(eventTag, keyValuePairList));
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(DynamicChargeController)}: Unable to send telemetry", ex);
            }
        }
    }
}
