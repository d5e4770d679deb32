/*
 * Works out a battery persona from battery table data through a native library, applies that
 * persona's power settings while the system runs on battery, and restores the saved settings on
 * AC. Each start first checks that the battery and power-manager plugins are ready; a failure sets
 * the plugin state and may schedule a retry 24 hours later. Three scheduler event IDs drive the
 * work: a periodic rescan, a one-shot retry and a one-shot battery-level check, all routed through
 * SchedulerTimerExpired. PersistentSettings holds the shared state (last power event "AC"/"DC",
 * detected and last-applied persona, retry count), so each power transition is acted on once.
 */
using Torritix.Obviria.Configuration;
using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract.Common;
using Torritix.Enterprise.Client.Framework.Extension;
using RalveZa.Contract.Settings;
using LorveVan.ManagementEvent;
using RalveZa.Contract.Battery;
using Torritix.Obviria.Logger;
using System.Windows.Forms;
using System;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using Torritix.Obviria.Scheduler;
using System.Diagnostics.CodeAnalysis;
using Torritix.Enterprise.Client.Framework.Scheduler;
using System.Collections.Generic;
using System.Management;
using System.Management.Instrumentation;
using RalveZa.Contract;
using RalveZa.Contract.PowerManager;
using RalveZa.Contract.Telemetry;


namespace RalveZa.Plugin.BatteryExtender
{
    /// <summary>
    /// BatteryExtender Controller
    /// </summary>
    public sealed class BatteryExtenderController : IBatteryExtenderController
    {
        #region Fields/Properties

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(BatteryExtenderController));
        private ILibrary _LibraryInstance;
        /// <summary>
        /// Created on first access, which also runs Library's static constructor; an exception from
        /// that constructor surfaces as a TypeInitializationException at the first use in Start,
        /// where it is caught and logged.
        /// </summary>
        private ILibrary _Library => _LibraryInstance ?? (_LibraryInstance = new Library());

        
        /// <summary>
        /// Lazy&lt;T&gt; built from a factory alone uses thread-safe initialization, so concurrent
        /// first calls to Instance share one controller.
        /// </summary>
        private static Lazy<BatteryExtenderController> Lazy { get; } = new Lazy<BatteryExtenderController>(() => { return new BatteryExtenderController(); });

        /// <summary>
        /// Singleton check.
        /// </summary>
        public static BatteryExtenderController Instance => Lazy.Value;

        /// <summary>
        /// Set persona state object
        /// </summary>
        public readonly ISetPersonaState _SetPersonaState = new SetPersonaState();

        /// <summary>
        /// System power state object
        /// </summary>
        public readonly ISystemPowerState _SystemPowerState = new SystemPowerState();

        /// <summary>
        /// Persona settings object
        /// </summary>
        public readonly IPersonaSettings _PersonaSettings = new PersonaSettings();

        /// <summary>
        /// Scheduler identifier
        /// </summary>
        private readonly int _SchedulerEventID = 200;

        /// <summary>
        /// Scheduler retry identifier
        /// </summary>
        private readonly int _SchedulerRetryEventID = 201;

        /// <summary>
        /// Scheduler battery life monitor identifier
        /// </summary>
        private readonly int _SchedulerBatteryLifeMonitorEventID = 202;

        /// <summary>
        /// A fraction of full charge, compared with BatteryLifePercent (0 to 1). It is the base for
        /// the monitor's bands at 0.4, 0.5 and 0.6.
        /// </summary>
        private static readonly double _PercentageToCheck = 0.4;

        /// <summary>
        /// Callback to get current battery percentage
        /// </summary>
        private static readonly Func<float> _GetBatteryLifePercent = () => { return SystemInformation.PowerStatus.BatteryLifePercent; };

        /// <summary>
        /// Add/Remove Event Arrived Callbacks.
        /// </summary>
        private readonly Action<EventArrivedEventHandler> _AddPowerEventArrivedCallback = SystemPowerWatcher.AddEventArrivedCallback;
        /// <summary>
        /// Both delegates point at SystemPowerWatcher, so Start and Stop attach and detach the same
        /// PowerManagementEventArrived handler.
        /// </summary>
        private readonly Action<EventArrivedEventHandler> _RemovePowerEventArrivedCallback = SystemPowerWatcher.RemoveEventArrivedCallback;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public BatteryExtenderController() { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Method to set failure upon module failing to start.
        /// </summary>
        /// <param name="result"></param>
        private void SetDependencyFailure(FailResult result)
        {
            _Logger.Error("Unable to start BatteryExtender");
            // Maps the failure code to a plugin state: "not supported" codes become a hard
            // dependency failure, and all other codes become a soft one.
            switch (result.Code)
            {
                case FailCode.BatteryPluginUnavailable:
                case FailCode.BatteryExtenderFailedToStart:
                case FailCode.PowerManagerPluginUnavailable:
                    Plugin<BatteryExtender>.Instance.SetPluginStateInfo(PluginStateInfo.SoftDependencyFailure(DependencyFailCode.BatteryExtenderPluginUnavailable, result.Reason.Invariant));
                    break;
                case FailCode.BatteryPluginNotSupported:
                case FailCode.PowerManagerPluginNotSupported:
                    Plugin<BatteryExtender>.Instance.SetPluginStateInfo(PluginStateInfo.HardDependencyFailure(DependencyFailCode.BatteryExtenderPluginNotSupported, result.Reason.Invariant));
                    // Hard failures return here, so retryCount is not increased and no retry is
                    // scheduled; only soft failures reach the retry logic below.
                    return;
                default:
                    Plugin<BatteryExtender>.Instance.SetPluginStateInfo(PluginStateInfo.SoftDependencyFailure(DependencyFailCode.BatteryExtenderPluginUnavailable, result.Reason.Invariant));
                    break;
            }
            // The count is increased before the retry is scheduled. For example, the first soft
            // failure moves it from 0 to 1, and InitializeSchedulerForRetry then sees 1.
            PersistentSettings.retryCount = (int)PersistentSettings.retryCount + 1;
            InitializeSchedulerForRetry(_SchedulerRetryEventID);
        }

        /// <summary>
        /// ActivateBatteryExtender.
        /// </summary>
        public void ActivateBatteryExtender()
        {
            // Activation only checks readiness, keeps the periodic event registered and applies
            // the current power state. It does not recompute the persona, which happens only in
            // Start.
            Result result = ReadyToRun();
            if (SettingsChangeResultEx.IsFailed(result))
            {
                SetDependencyFailure((FailResult)result);
                return;
            }

            // Registration is skipped when event 200 already exists, so calling this method
            // repeatedly does not reset the periodic schedule.
            if (!IsSchedulerRunning(_SchedulerEventID))
            {
                InitializeScheduler();
            }
            CheckPowerChange();
        }

        /// <summary>
        /// SchecduleTimerExpired
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        public void SchedulerTimerExpired(object source, PluginSchedulerEventArgs e)
        {
            // Event 200 runs a full start, including the persona calculation; 201 repeats
            // activation after a failure; 202 re-evaluates battery level. Any other event ID is
            // ignored.
            if (e.ScheduledEvent.EventID == _SchedulerEventID)
            {
                StartBatteryExtenderController();
            }
            else if (e.ScheduledEvent.EventID == _SchedulerRetryEventID)
            {
                ActivateBatteryExtender();
            }
            else if (e.ScheduledEvent.EventID == _SchedulerBatteryLifeMonitorEventID)
            {
                TurnOnBatteryLifeMonitor();
            }
        }

        /// <summary>
        /// Start BatteryExtenderController
        /// </summary>
        public bool StartBatteryExtenderController()
        {
            try
            {
                _Logger.Debug("Starting BatteryExtender Controller");
                // When the feature is disabled, nothing runs and the method returns false.
                if (Settings.State.Value == true)
                {
                    Result result = ReadyToRun();
                    if (SettingsChangeResultEx.IsFailed(result))
                    {
                        SetDependencyFailure((FailResult)result);
                        return false;
                    }
                    // The current power state is applied with the stored persona before Start
                    // recomputes it. If the persona changes, Start calls CheckPowerChange again.
                    CheckPowerChange();

                    // A false result from Start is reported as BatteryExtenderFailedToStart, a
                    // soft failure, which schedules a retry.
                    if (!Start())
                    {
                        SetDependencyFailure(new FailResult(FailCode.BatteryExtenderFailedToStart));
                        return false;
                    }

                    // Called unconditionally, so a successful start re-registers the periodic
                    // event and removes any pending retry event.
                    InitializeScheduler();

                    return true;
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("Failed to start BatteryExtenderController ", ex);
            }
            // Reached when the state setting is off or an exception was thrown.
            return false;
        }

        /// <summary>
        /// Initialize scheduler
        /// </summary>
        private void InitializeScheduler()
        {
            // With the default configured interval of 7, the rescan fires every 7 days at
            // midnight.
            int numberOfDays = (int)BatteryExtenderConfig.PeriodicScanDayInterval;
            TimeSpan timeOfDay = new TimeSpan(0, 0, 0); //12:00:00am

            // A pending retry is no longer needed once the periodic schedule takes over.
            if (IsSchedulerRunning(_SchedulerRetryEventID))
            {
                //unregister retry timer
                _ = Plugin<BatteryExtender>.Instance.Scheduler.UnregisterEvent(_SchedulerRetryEventID);
            }

            _ = Plugin<BatteryExtender>.Instance.Scheduler.RegisterEveryNumberOfDaysEvent(_SchedulerEventID, numberOfDays, timeOfDay);
        }

        /// <summary>
        /// Initialize scheduler for retry.
        /// </summary>
        private void InitializeSchedulerForRetry(int eventId)
        {
            // Allows up to five daily retries. On the sixth soft failure, retryCount becomes 6,
            // and the code gives up retrying and falls back to the periodic schedule.
            if ((int)PersistentSettings.retryCount <= 5)
            {
                int numberOfHours = 24;

                _Logger.Error("Plugin is not ready to run - retry in 24 hours");
                DateTime tomorrow = DateTime.Now.AddHours(numberOfHours);
                _ = Plugin<BatteryExtender>.Instance.Scheduler.RegisterOneTimeEvent(eventId, tomorrow);

            }
            else
            {
                // Drops any pending retry event before the periodic event is registered.
                _ = Plugin<BatteryExtender>.Instance.Scheduler.UnregisterEvent(eventId);
                InitializeScheduler();
            }
        }

        /// <summary>
        /// Initialize scheduler for battery life monitor
        /// </summary>
        /// <param name="checkIntervalInMinutes">Number of minutes to wait before scheduling next check</param>
        /// <param name="eventId">Scheduler event id</param>
        private void InitializeSchedulerForBatteryLifeMonitor(int eventId, int checkIntervalInMinutes)
        {
            // Any pending check is removed first, so only one battery-level check is outstanding
            // at a time and the new interval replaces the old one.
            if (IsSchedulerRunning(eventId))
            {
                _ = Plugin<BatteryExtender>.Instance.Scheduler.UnregisterEvent(eventId);
            }

            DateTime nextCheck = DateTime.Now.AddMinutes(checkIntervalInMinutes);
            _ = Plugin<BatteryExtender>.Instance.Scheduler.RegisterOneTimeEvent(eventId, nextCheck);
        }

        /// <summary>
        /// IsSchedulerRunning
        /// </summary>
        /// <returns></returns>
        private bool IsSchedulerRunning(int eventId)
        {
            // Null entries in the event list are tolerated through the null-conditional
            // comparison.
            foreach (var schedEvent in Plugin<BatteryExtender>.Instance.Scheduler.GetEvents())
            {
                if (schedEvent?.EventID == eventId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Start BatteryExtender
        /// </summary>
        public bool Start()
        {
            string[] tableDiffs = null;
            var batteryExtenderPersona = Persona.None;
       
            try
            {
                // The handler is attached before any table data is read, so power events are
                // handled even if the persona cannot be computed below.
                _AddPowerEventArrivedCallback(this.PowerManagementEventArrived);

                // With no table diffs available, the persona is left unchanged and the start still
                // counts as successful.
                if ((tableDiffs = GetBMUDataTableDiffs()) != null)
                {
                    var batman3Version = (string)Plugin<BatteryExtender>.Instance.CommandRouter.Get<ISettings>().GetValue("IBattery.Batman3Version");

                    // The version string from the battery plugin selects the native routine. The
                    // returned integer is cast directly to Persona, with 8 as the table size
                    // argument.
                    switch (batman3Version)
                    {
                        case "1":
                            //Ignoring batman cluster 2 - empty cluster
                            batteryExtenderPersona = (Persona)_Library.calculateClusterId(tableDiffs, 8);
                            break;
                        case "2":
                            batteryExtenderPersona = (Persona)_Library.calculateClusterIdV2(tableDiffs, 8);
                            break;
                        // An unknown or missing version ends the start with false, which the
                        // caller reports as a failure and retries.
                        default:
                            _Logger.Info("BatteryExtenderController: batman3Version not available from Battery plugin.");
                            return false;
                    }

                    _Logger.Info($"{nameof(BatteryExtenderController)}: Settings identified: {batteryExtenderPersona}");

                    // Telemetry and settings work happens only when the computed persona differs
                    // from the stored one. An unchanged result leaves everything as it is.
                    if ((Persona)PersistentSettings.personaDetected != batteryExtenderPersona)
                    {
                        try
                        {
                            EventTag eventTag = new EventTag("SmartPower-Persona");

                            List<KeyValuePair<string, string>> settings = new List<KeyValuePair<string, string>>()
                            {
                                new KeyValuePair<string, string>("ValueFrom", Convert.ToInt32(Enum.Parse(typeof(Persona), PersistentSettings.personaDetected.ToString())).ToString()),
                                new KeyValuePair<string, string>("ValueTo", Convert.ToInt32(Enum.Parse(typeof(Persona), batteryExtenderPersona.ToString())).ToString())
                            };

                            // Sends the old and new persona as their integer enum values. A
                            // missing router or telemetry service skips the send, and any
                            // exception is logged without blocking the persona update below.
                            Plugin<BatteryExtender>.Instance.CommandRouter?.Get<ITelemetry>()?.Send(new ComplexEvent(eventTag, settings));
                        }
                        catch (Exception ex)
                        {
                            _Logger.Error($"{nameof(BatteryExtenderController)}: Exception in telemetry: ", ex);
                        }
                        

                        PersistentSettings.personaDetected = batteryExtenderPersona;
                        // Forcing the last event to "AC" makes CheckPowerChange treat the system
                        // as newly on battery, so the new persona is applied at once when the
                        // system is on DC.
                        PersistentSettings.lastPowerEvent = "AC";
                        CheckPowerChange();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _Logger.Error("Failed to start BatteryExtenderController ", ex);
                return false;
            }
        }

        /// <summary>
        /// Stop BatteryExtender
        /// </summary>
        public bool Stop()
        {
            // Delegate equality compares target and method, so removing a fresh delegate for the
            // same instance method detaches the one added in Start.
            _RemovePowerEventArrivedCallback(this.PowerManagementEventArrived);
           
            // Resets the flag so a later start begins from a state where the user has not been
            // notified.
            PersistentSettings.notifiedUserOfPowerChange = false;

            // The saved settings are restored even when the system is currently on battery.
            RestoreBatteryExtenderSettings();

            return true;
        }

        /// <summary>
        /// Checks whether everything is ready.
        /// </summary>
        /// <returns>Returns boolean value on readiness.</returns>
        private Result ReadyToRun()
        {
            // check for battery plugin
            try
            {
                // Readiness is checked in a fixed order: battery plugin first, then power manager.
                // The first failure found is returned.
                IBattery battery = Plugin<BatteryExtender>.Instance.CommandRouter.Get<IBattery>();

                if (battery == null)
                {
                    return new FailResult(FailCode.BatteryPluginUnavailable);
                }

                var pluginStateInfo = battery.GetPluginState();

                // Only the two dependency-failure states are rejected; any other state continues
                // to the data check.
                switch (pluginStateInfo.State)
                {
                    case PluginState.HardDependencyFailure:
                        return new FailResult(FailCode.BatteryPluginNotSupported, new DisplayableValue<string>(pluginStateInfo.Reason));
                    case PluginState.SoftDependencyFailure:
                        return new FailResult(FailCode.BatteryPluginUnavailable, new DisplayableValue<string>(pluginStateInfo.Reason));
                }

                // An empty BMUData value means there is no battery data to work from. It is
                // treated as "not supported", so no retry follows.
                if ((string)Plugin<BatteryExtender>.Instance.CommandRouter.Get<ISettings>().GetValue("IBattery.BMUData") == string.Empty)
                {
                    _Logger.Info("BatteryExtenderController: battery plugin not supported");
                    return new FailResult(FailCode.BatteryPluginNotSupported);
                }
            }
            catch (Exception ex)
            {
                _Logger.Info("BatteryExtenderController: battery plugin not available", ex);
                return new FailResult(FailCode.BatteryPluginUnavailable);
            }

            // check for runtimeExtension settings
            try
            {
                // Any exception while querying the power manager is reported as unavailable, which
                // leads to a soft failure and a retry.
                IPowerManager power = Plugin<BatteryExtender>.Instance.CommandRouter.Get<IPowerManager>();

                if (power == null)
                {
                    return new FailResult(FailCode.PowerManagerPluginUnavailable);
                }

                var pluginStateInfo = power.GetPluginState();

                switch (pluginStateInfo.State)
                {
                    case PluginState.HardDependencyFailure:
                        return new FailResult(FailCode.PowerManagerPluginNotSupported, new DisplayableValue<string>(pluginStateInfo.Reason));
                    case PluginState.SoftDependencyFailure:
                        return new FailResult(FailCode.PowerManagerPluginUnavailable, new DisplayableValue<string>(pluginStateInfo.Reason));
                }

                // An empty PlayingVideo setting marks the power manager as not supported.
                if ((string)Plugin<BatteryExtender>.Instance.CommandRouter.Get<ISettings>().GetValue("IPowerManager.Settings.PlayingVideo") == string.Empty)
                {
                    return new FailResult(FailCode.PowerManagerPluginNotSupported);
                }
            }
            catch (Exception ex)
            {
                _Logger.Info("BatteryExtenderController: runtime extension settings not available", ex);
                return new FailResult(FailCode.PowerManagerPluginUnavailable);
            }

            // After earlier failures, a successful check requests a state reset and clears the
            // counter, so a later failure starts a fresh series of five retries.
            if ((int)PersistentSettings.retryCount > 0)
            {
                Plugin<BatteryExtender>.Instance.SetPluginStateInfo(PluginStateInfo.ResetRequested);
                PersistentSettings.retryCount = 0;
            }

            return new SuccessResult();
        }

        /// <summary>
        /// GetBMUDataTableDiffs
        /// </summary>
        /// <returns></returns>
        private string[] GetBMUDataTableDiffs()
        {
            return (string[])Plugin<BatteryExtender>.Instance.CommandRouter.Get<ISettings>().GetValue("IBattery.BMUDataTableDiffs");
        }

        /// <summary>
        /// Power Management Event Arrived
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PowerManagementEventArrived(object sender, EventArrivedEventArgs e)
        {
            foreach (PropertyData pd in e.NewEvent.Properties)
            {
                if (pd.Name == "EventType")
                {
                    // Only an EventType of 10 triggers a recheck. The loop stops after the first
                    // match, and all other event types are ignored.
                    if (Convert.ToInt32(pd.Value) == 10)
                    {
                        CheckPowerChange();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Check Power Change
        /// </summary>
        public void CheckPowerChange()
        {
            // Acts only on transitions recorded in lastPowerEvent, so repeated events on the same
            // power source do nothing.
            if (_SystemPowerState.IsSystemOnAC())
            {
                // Returning to AC stops the battery-level checks and restores the saved settings
                // once.
                if ((string)PersistentSettings.lastPowerEvent == "DC")
                {
                    _Logger.Info($"PowerManagementEventArrived: On AC Power - Restore Battery Extender Settings");
                    PersistentSettings.lastPowerEvent = "AC";

                    TurnOffBatteryLifeMonitor();

                    RestoreBatteryExtenderSettings();
                }
            }
            else
            {
                // With no persona detected (None), running on battery changes nothing, and
                // lastPowerEvent stays "AC".
                if ((string)PersistentSettings.lastPowerEvent == "AC" &&
                    (Persona)PersistentSettings.personaDetected != Persona.None)
                {
                    _Logger.Info($"{nameof(PowerManagementEventArrived)}: On DC Power - Setting Battery Extender Settings to {PersistentSettings.personaDetected}");
                    // Set before the persona is applied. If SetPersonaSettings fails, this state
                    // is not applied again until power returns to AC and then goes back to DC.
                    PersistentSettings.lastPowerEvent = "DC";
                    if (_PersonaSettings.SetPersonaSettings((Persona)PersistentSettings.personaDetected))
                    {
                        // The performance-feed activity is logged only when the applied persona
                        // differs from the last one applied, not on every switch to battery.
                        if ((Persona)PersistentSettings.lastPersonaSet != (Persona)PersistentSettings.personaDetected)
                        {
                            PersistentSettings.lastPersonaSet = (Persona)PersistentSettings.personaDetected;
                            _Logger.Info($"Sending Performance feed about changed system settings to extend battery run-time.");
                            _Logger.ActivityNormal(PerformanceFeedStatus.Info, "PerfFeed_Feature_Title_POWER", "POWER", "PerfFeed_Power_ChangeToExtendBattery", "Changed system settings to extend battery runtime");
                        }

                        // Starts battery-level checks only after the persona settings were applied
                        // successfully.
                        TurnOnBatteryLifeMonitor();
                    }
                }
            }
        }

        /// <summary>
        /// Turn On Battery Run-time Monitor Check
        /// </summary>
        private void TurnOnBatteryLifeMonitor()
        {
            //Only monitor Marathon System
            if ((Persona)PersistentSettings.lastPersonaSet != Persona.MarathonUser)
            {
                // Every other persona stops here, including a pending scheduled check, so no
                // further check is scheduled.
                return;
            }

            //Get current battery percent
            float batteryPercent = _GetBatteryLifePercent();
            _Logger.Info("Battery life: " + (batteryPercent * 100f).ToString());


            // Below 0.4, the EPP is set to best battery life and no further check is scheduled.
            if (batteryPercent < _PercentageToCheck)
            {
                //Set EPP to best battery life
                SetPersonaState setPersonaState = new SetPersonaState();
                setPersonaState.SetEPP(EffectivePowerMode.BestBatteryLife);
                _Logger.Info("Changed EPP to Best Battery Life");
            }
            else if (batteryPercent >= _PercentageToCheck + 0.2)
            {
                // A level of 0.6 or higher is checked again in 240 minutes.
                _Logger.Info("Setting battery life monitor time interval to 4 hours");

                //Schedule next check in 4 hours
                InitializeSchedulerForBatteryLifeMonitor(_SchedulerBatteryLifeMonitorEventID, 240);
            }
            else if (batteryPercent < (_PercentageToCheck + 0.2) &&
                batteryPercent >= (_PercentageToCheck + 0.1))
            {
                // A level of 0.5 up to but not including 0.6 is checked hourly. For example, 0.55
                // leads to a check in 60 minutes.
                _Logger.Info("Setting battery life monitor time interval to 1 hour");

                //Schedule next check in 1 hour
                InitializeSchedulerForBatteryLifeMonitor(_SchedulerBatteryLifeMonitorEventID, 60);
            }
            else if (batteryPercent < (_PercentageToCheck + 0.1))
            {
                // A level of 0.4 up to but not including 0.5 is checked every 10 minutes, until it
                // drops below 0.4 or power returns to AC.
                _Logger.Info("Setting battery life monitor time interval to 10 minutes");

                //Schedule next check in 10 minutes
                InitializeSchedulerForBatteryLifeMonitor(_SchedulerBatteryLifeMonitorEventID, 10);
            }

        }

        /// <summary>
        /// Turn Off Battery Life Monitor
        /// </summary>
        private void TurnOffBatteryLifeMonitor()
        {
            // Unregistering when no check is pending is allowed; the result is discarded.
            _ = Plugin<BatteryExtender>.Instance.Scheduler.UnregisterEvent(_SchedulerBatteryLifeMonitorEventID);
        }

        /// <summary>
        /// RestoreBatteryExtenderSettings
        /// </summary>
        private void RestoreBatteryExtenderSettings()
        {
            try
            {
                // Writes back the three saved states from PersistentSettings. An exception on any
                // of them stops the remaining writes and is only logged.
                _SetPersonaState.SetVideoPlayback(PersistentSettings.videoPlaybackState, false);
                _SetPersonaState.SetPlayingVideo(PersistentSettings.playingVideoState, false);
                _SetPersonaState.SetIntelGfxPowerPlan(PersistentSettings.intelGfxPowerPlanState, false);
            }
            catch (Exception ex)
            {
                _Logger.Error("RestoreBatteryExtenderSettings: Failed to reset Battery Extender Settings", ex);
            }
        }
        #endregion
    }
}
