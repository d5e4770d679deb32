/*
 * Runs a plugin that, when its State setting is on and its battery readiness checks pass, starts a
 * dynamic-charge controller and keeps a recurring scheduler event (ID 300) that starts it again
 * after a configured number of days. Activation subscribes to settings and scheduler events. A
 * failed readiness check records a soft or hard dependency failure. For soft failures it also
 * schedules a one-day retry event (ID 301) until more than five retries have been counted, after
 * which the recurring event is registered instead. Starts are serialized by a static lock and are
 * deferred to the next logon or unlock when no user console is active. Toast responses can apply
 * the last detected charging mode, and after two responses the plugin switches itself off. Retry
 * and notification counters live in a persistent settings file.
 */
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Selector;
using Torritix.Obviria.Configuration.Storage;
using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Torritix.Enterprise.Client.Framework.Settings;
using LorveVan;
using RalveZa.Contract;
using RalveZa.Contract.Battery;
using RalveZa.Contract.Common;
using RalveZa.Contract.DynamicCharge;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Toast;
using System;
using System.IO;
using Asimov = Torritix.Obviria.Scheduler;
using OptimizerContract = RalveZa.Contract;

namespace RalveZa.Plugin.DynamicCharge
{
    /// <summary>
    /// Torritix Optimizer - Dynamic Charge Plugin.
    /// </summary>
    [PluginInfo(Name = "DynamicCharge",
                Version = "1.0",
                Id = "6B3CA961-0E0D-4981-B3A0-F1F56FA5D4DF",
                Description = "DynamicCharge Plugin.")]
    public sealed class DynamicCharge : Plugin<DynamicCharge>, IDynamicCharge, IContract
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(DynamicCharge));
        private static readonly object _Locker = new object(); // Object to lock on threading.
        /// <summary>
        /// A static, non-readonly delegate field; StartDynamicChargeController calls the console
        /// check through it rather than directly.
        /// </summary>
        private static Func<bool> _HasActiveUserConsole = LorveVan.LogonUser.HasActiveUserConsole;

        /// <summary>
        /// Set by the constructor; the one-argument constructor passes
        /// DynamicChargeController.Instance.
        /// </summary>
        private readonly IDynamicChargeController _DynamicChargeController;

        /// <summary>
        /// DynamicCharge constructor.
        /// </summary>
        /// <param name="agent">The agent instance.</param>
        public DynamicCharge(IAgent agent)
            : this(agent, DynamicChargeController.Instance)
        {
        }

        /// <summary>
        /// Event 300 is the recurring scan event and event 301 the one-time retry event; both are
        /// compared with scheduler events after a cast to Asimov.EventID.
        /// </summary>
        private readonly int _SchedulerEventID = 300;
        private readonly int _SchedulerRetryEventID = 301;

        /// <summary>
        /// DynamicCharge constructor.
        /// </summary>
        /// <param name="agent">The agent instance.</param>
        /// <param name="dynamicChargeController">The dynamicChargeController object.</param>
        public DynamicCharge(IAgent agent, IDynamicChargeController dynamicChargeController) : base(agent)
        {
            _DynamicChargeController = dynamicChargeController;
        }

        /// <summary>
        /// Called when the plugin should start itself.
        /// </summary>
        protected override void OnStart()
        {
            // Runs in OnStart, so the persistent settings used by activation, retries and toasts
            // are configured before OnActivate, which occurs later.
            ConfigurePersistentSettingsFile();
        }

        /// <summary>
        /// Called when the plugin should stop itself.
        /// </summary>
        protected override void OnStop()
        {
        }

        /// <summary>
        /// Called when the service has been activated.  Activation will
        /// occur sometime after the OnStart() method is called.
        /// </summary>
        protected override void OnActivate()
        {
            // Setup to receive plugin settings changed events.
            PluginSettings.ValueChanging += new ValueChangingEventHandler(this.PluginSettings_ValueChanging);
            // Only completed changes are acted on; the ValueChanging handler is empty.
            PluginSettings.ValueChanged += new ValueChangedEventHandler(this.PluginSettings_ValueChanged);

            //scheduler expired event handler
            Scheduler.EventExpired += new PluginSchedulerEventHandler(this.SchedulerTimerExpired);

            // Activate
            Activate();
        }

        /// <summary>
        /// Called when the service has been Deactivated.  Deactivation will
        /// occur sometime after the OnStop() method is called.
        /// </summary>
        protected override void OnDeactivate()
        {
            // Removing a new delegate instance works because delegate removal matches on target
            // and method, so these lines detach the handlers added in OnActivate.
            PluginSettings.ValueChanging -= new ValueChangingEventHandler(this.PluginSettings_ValueChanging);
            PluginSettings.ValueChanged -= new ValueChangedEventHandler(this.PluginSettings_ValueChanged);
            Scheduler.EventExpired -= new PluginSchedulerEventHandler(this.SchedulerTimerExpired);
        }

        /// <summary>
        /// Called to create an array of settings handlers
        /// </summary>
        /// <returns>SettingsRequestHandler array</returns>
        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[]
            {
                new StaticSettingsHandler<Settings>(true)
            };
        }

        /// <summary>
        /// Called to create the configuration handler
        /// </summary>
        /// <returns>IContractHandler</returns>
        protected override IConfigurationHandler CreateConfigurationHandler()
        {
            return new ConfigurationHandler<DynamicChargeConfig>();
        }

        /// <summary>
        /// Called when the user responds to the Toast action.
        /// </summary>
        /// <param name="actionInfo">The action Info structure containing the action.</param>
        protected override void OnUserAction(ActionInfo actionInfo)
        {
            ToastAction action;
            // An action string that does not parse to ToastAction is logged and returns before the
            // notification count is touched.
            if (!Enum.TryParse(actionInfo.Action, out action))
            {
                _Logger.Error("DynamicCharge: OnUserAction: Invalid action");
                return;
            }

            switch (action)
            {
                case ToastAction.ChargeModeYes:
                    _Logger.Info("DynamicCharge: User Click Yes");
                    // Applies the mode stored in PersistentSettings.lastChargingModeDetected, cast
                    // to ChargingModes.
                    _DynamicChargeController.SetChargingMode((ChargingModes)PersistentSettings.lastChargingModeDetected);
                    break;
                case ToastAction.ChargeModeNo:
                    _Logger.Info("DynamicCharge: OnUserAction: User Click No");
                    break;
                default: //timeout
                    _Logger.Info("DynamicCharge: OnUserAction: User ignored toast");
                    break;
            }

            // The counter increments for yes, no and ignored responses alike, so the second
            // response of any kind (count reaches 2) turns State off and stops the controller.
            // CheckSettingsChange resets the count to 0 only when State is turned back on.
            PersistentSettings.UserNotificationCount = PersistentSettings.UserNotificationCount + 1;
            if (PersistentSettings.UserNotificationCount >= 2)
            {
                Settings.State.Value = false;
                _DynamicChargeController.Stop();
            }
        }

        private void PluginSettings_ValueChanging(object sender, ValueChangingEventArgs e)
        {
        }

        private void PluginSettings_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Only the last part of the setting name is matched, and the new value is passed on as
            // a string.
            CheckSettingsChange(e.Name.LastPart, e.ValueTo.ToString());
        }

        private void CheckSettingsChange(string name, string value)
        {
            switch (name)
            {
                case "State":
                    bool enabled;
                    // A value that bool.TryParse rejects leaves the plugin unchanged and logs
                    // nothing.
                    if (bool.TryParse(value.ToString(), out enabled))
                    {
                        if (enabled)
                        {
                            // Re-enabling clears the notification count before trying to start, so
                            // the two-response limit starts over.
                            PersistentSettings.UserNotificationCount = 0;
                            PluginEnabled();
                        }
                        else
                        {
                            _DynamicChargeController.Stop();
                        }
                    }
                    break;
                default:
                    _Logger.Error("PluginSettings_ValueChanged: " + name + " is not the setting item of DynamicCharge");
                    break;
            }
        }

        /// <summary>
        /// Activates this instance.
        /// </summary>
        private void Activate()
        {
            // Runs both from OnActivate and when the retry event 301 expires.
            var result = ReadyToRun();
            if (SettingsChangeResultEx.IsFailed(result))
            {
                SetDependencyFailure((FailResult)result);
                return;
            }

            // Registers the recurring event only when enabled and not already registered, so
            // repeated activation does not register it again. The controller itself is not started
            // here; it starts when event 300 expires or through PluginEnabled.
            if (Settings.State.Value && !IsSchedulerRunning(_SchedulerEventID))
            {
                InitializeScheduler();
            }
        }

        /// <summary>
        /// Plugin enabled.set Charge mode status to running.
        /// </summary>
        /// <returns></returns>
        private bool PluginEnabled()
        {
            try
            {
                // If event 300 is absent or its interval has not yet elapsed, nothing starts and
                // the method still returns true.
                if (DidSchedulerTimerExpire())
                {
                    if (!StartDynamicChargeController())
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("PluginEnabled: Exception: ", ex);
                return false;
            }

            return true;
        }

        private bool DidSchedulerTimerExpire()
        {
            foreach (var evt in Scheduler.GetEvents())
            {
                if (evt.EventID == (Asimov.EventID)_SchedulerEventID)
                {
                    // Expiry is CreatedTime plus DayInterval days, compared with local time; e.g.
                    // with an interval of 7 this is true only once more than 7 days have passed
                    // since creation.
                    if (evt.CreatedTime.AddDays(Convert.ToDouble(evt.DayInterval)) < DateTime.Now)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Any registered event with this ID counts as running, whatever its timing.
        /// </summary>
        private bool IsSchedulerRunning(int eventId)
        {
            foreach (var evt in Scheduler.GetEvents())
            {
                if (evt.EventID == (Asimov.EventID)eventId)
                {
                    return true;
                }
            }
            return false;
        }

        private void SchedulerTimerExpired(object source, PluginSchedulerEventArgs e)
        {
            if (e.ScheduledEvent.EventID == (Asimov.EventID)_SchedulerEventID)
            {
                // A successful start registers event 300 again through InitializeScheduler.
                StartDynamicChargeController();
            }
            else if (e.ScheduledEvent.EventID == (Asimov.EventID)_SchedulerRetryEventID)
            {
                // The retry event re-runs the full readiness check and scheduling path.
                Activate();
            }
        }

        private void SetDependencyFailure(FailResult result)
        {
            _Logger.Error("Unable to start DynamicCharge");

            switch (result.Code)
            {
                case FailCode.BatteryAnalysisSyntethicGraphNotFeasible: // continue as battery incapable
                    // Battery analysis, provisioning and unlisted codes become soft failures,
                    // while disabled-plugin, schema and battery-compatibility codes become hard
                    // failures. For example, BatteryPluginUnavailable is not listed, so it falls
                    // to the default soft ContextError.
                    PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.CpuIsNotSuitable);
                    break;

                case FailCode.BatteryAnalysisTelemetryError: // continue as battery incapable
                    PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.TelemetryError);
                    break;

                case FailCode.BatteryAnalysisContextError: // continue as battery incapable
                    PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.ContextError);
                    break;

                case FailCode.BatteryAnalysisNotInitialized: // continue as battery incapable
                    PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.NotInitialized, result.Reason.Invariant);
                    break;

                case FailCode.BatteryAnalysisGraphIsNotFeasible: // continue as battery incapable
                case FailCode.BatteryPluginNotSupported:
                    PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.DynamicChargePluginUnavailable, result.Reason.Invariant);
                    break;

                case FailCode.FailedToCreateProvisioningData: // Stop providing as provisioning is not possible
                    PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.FailedToCreateProvisioningData, result.Reason.Invariant);
                    break;

                case FailCode.PluginDisabled: // didn't really fail; cause is still problematic
                    PluginStateInfo = PluginStateInfo.HardDependencyFailure(DependencyFailCode.PluginDisabled, result.Reason.Invariant);
                    break;

                case FailCode.InvalidTable: // Database invalid or non-existent
                case FailCode.FailedSchemaVersion: // Database schema update failed
                    PluginStateInfo = PluginStateInfo.HardDependencyFailure(DependencyFailCode.BadSchema, result.Reason.Invariant);
                    break;

                case FailCode.BatteryIsUnavailable:
                case FailCode.BatteryPeukertIsNotSupported:
                case FailCode.BatteryNotCompatible:
                    PluginStateInfo = PluginStateInfo.HardDependencyFailure(DependencyFailCode.DynamicChargePluginNotSupported, result.Reason.Invariant);
                    break;

                default: // Unknown/Unexpected need to set a result
                    PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.ContextError, result.Reason.Invariant);
                    break;
            }

            // Hard failures stop here, so no retry is counted or scheduled.
            if (PluginStateInfo.State == PluginState.HardDependencyFailure)
            {
                return;
            }

            // This persisted counter is cleared by ReadyToRun once a later check passes.
            PersistentSettings.retryCount = PersistentSettings.retryCount + 1;

            InitializeSchedulerForRetry(_SchedulerRetryEventID);
        }

        private void TryStartDynamicChargeControllerOnUserLogon(object sender, LogonEventArgs args)
        {
            if (args.Type == LogonEventType.Logon || args.Type == LogonEventType.SessionUnlock)
            {
                // The handler unsubscribes itself on the first logon or unlock, so each
                // subscription leads to one start attempt; other logon event types leave it
                // subscribed.
                LorveVan.LogonUser.EventOccurred -= TryStartDynamicChargeControllerOnUserLogon;

                _Logger.Info("User logon. Try to start DynamicChargeController again.");

                StartDynamicChargeController();
            }
        }

        /// <summary>
        /// Starts the DynamicCharge Controller and Initialize scheduler
        /// </summary>
        /// <returns>none</returns>
        private bool StartDynamicChargeController()
        {
            // The static lock serializes starts coming from the scheduler, settings and logon
            // handlers, across all instances.
            lock (_Locker)
            {
                try
                {
                    // Starting the Plugin.
                    _Logger.Debug("Starting DynamicCharge Controller");
                    // When State is off, execution falls through to return false without logging.
                    if (Settings.State.Value)
                    {
                        var result = ReadyToRun();
                        if (SettingsChangeResultEx.IsFailed(result))
                        {
                            SetDependencyFailure((FailResult)result);
                            return false;
                        }

                        if (!_HasActiveUserConsole())
                        {
                            _Logger.Warn("Failed to start DynamicChargeController since no user logon currently.");

                            // Removing before adding keeps at most one subscription of this
                            // handler, even if starts fail repeatedly while no console is active.
                            LorveVan.LogonUser.EventOccurred -= TryStartDynamicChargeControllerOnUserLogon;
                            LorveVan.LogonUser.EventOccurred += TryStartDynamicChargeControllerOnUserLogon;

                            return false;
                        }

                        result = _DynamicChargeController.Start();
                        if (SettingsChangeResultEx.IsFailed(result))
                        {
                            SetDependencyFailure((FailResult)result);
                            return false;
                        }

                        // After a successful start the recurring event is registered and any
                        // pending retry event is removed.
                        InitializeScheduler();
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and the method falls through to return false.
                    _Logger.Error("StartDynamicChargeController: Exception: ", ex);
                }

                return false;
            }
        }

        private void InitializeScheduler()
        {
            var scanInterval = (int)DynamicChargeConfig.PeriodicScanDayInterval;
            // A zero TimeSpan is passed as the start time of the recurring event.
            var startTime = new TimeSpan(0, 0, 0);
            //unregister retry event
            if (IsSchedulerRunning(_SchedulerRetryEventID))
            {
                // Removes the retry event so that only the recurring event remains.
                Scheduler.UnregisterEvent(_SchedulerRetryEventID);
            }
            Scheduler.RegisterEveryNumberOfDaysEvent(_SchedulerEventID, scanInterval, startTime);
        }

        private void InitializeSchedulerForRetry(int eventId)
        {
            // retryCount is incremented before this call, so failures 1 through 5 each schedule a
            // one-time event one day later. On the sixth failure the retry event is dropped and
            // the recurring event registered instead.
            if (PersistentSettings.retryCount > 5)
            {
                Scheduler.UnregisterEvent(eventId);
                InitializeScheduler();
            }
            else
            {
                _Logger.Error("Plugin is not ready to run - retry in 24 hours");
                // One day from the current local time.
                var EventTime = DateTime.Now.AddDays(1);
                Scheduler.RegisterOneTimeEvent(eventId, EventTime);
            }
        }

        private Result ReadyToRun()
        {
            try
            {
                // Fails when the battery plugin is missing, is in a hard dependency failure or is
                // inactive. Other states pass on to the charge-mode check.
                var battery = CommandRouter.Get<IBattery>();
                if (battery == null)
                {
                    return new FailResult(FailCode.BatteryPluginUnavailable);
                }

                var batteryState = ((IContract)battery).GetPluginState();
                switch (batteryState.State)
                {
                    case PluginState.HardDependencyFailure:
                        // A battery hard failure maps to BatteryPluginNotSupported, which
                        // SetDependencyFailure treats as a soft failure with a retry.
                        return new FailResult(FailCode.BatteryPluginNotSupported, new DisplayableValue<string>(batteryState.Reason));

                    case PluginState.Inactive:
                        return new FailResult(FailCode.BatteryPluginUnavailable, new DisplayableValue<string>(batteryState.Reason));

                    default:
                        break;
                }
                var smartSettings = CommandRouter.Get<ISettings>();

                // Reads the current battery charge mode; BatteryIncapable yields
                // BatteryIsUnavailable, which SetDependencyFailure treats as a hard failure.
                var currentChargeMode = (ChargingModes)((ISettingsDescriptor<SettingsItem, Serialize.Linq.Nodes.ExpressionNode>)smartSettings).GetValue(new SettingsName("IBattery.ChargeMode"));
                if (currentChargeMode == ChargingModes.BatteryIncapable)
                {
                    return new FailResult(FailCode.BatteryIsUnavailable);
                }
                // Writes the mode just read back to the same setting; a failed set is returned
                // unchanged.
                var result = ((ISettingsDescriptor<SettingsItem, Serialize.Linq.Nodes.ExpressionNode>)smartSettings).SetValue(new SettingsName("IBattery.ChargeMode"), currentChargeMode);
                if (SettingsChangeResultEx.IsFailed(result))
                {
                    return result;
                }
                // After earlier failures, a passing check resets a non-Active state to
                // ResetRequested and clears the retry counter.
                if (PersistentSettings.retryCount > 0)
                {
                    if (PluginStateInfo.State != PluginState.Active)
                    {
                        PluginStateInfo = PluginStateInfo.ResetRequested;
                    }
                    PersistentSettings.retryCount = 0;
                }
            }
            catch (Exception ex)
            {
                _Logger.Info("DynamicChargeController: Battery plugin is unavailable", ex);
                // Any exception during the checks is logged at Info level and reported as
                // BatteryPluginUnavailable.
                return new FailResult(FailCode.BatteryPluginUnavailable);
            }
            return new SuccessResult();
        }

        private void ConfigurePersistentSettingsFile()
        {
            try
            {
                var persistentSettingsFile = ApplicationData.GetLocalPathName("DynamicCharge.cfg");
                var persistentStorage = new XmlFileStorage(persistentSettingsFile);

                // Persistent settings are bound to an XML file in local application data.
                ConfigManager.Configure(typeof(PersistentSettings), new FirstReadLastWriteSelector(persistentStorage), true);

                _Logger.Info("Persistent settings file configured.");
            }
            catch (Exception ex)
            {
                _Logger.Error("ConfigurePersistentSettingsFile: Exception: ", ex);
                // recover by recreate the persistent settings file
                var persistentSettingsFile = ApplicationData.GetLocalPathName("DynamicCharge.cfg");
                // On any failure the file is deleted and configuration is tried once more with a
                // fresh file, which loses the stored counters. An exception in this second attempt
                // is not caught.
                File.Delete(persistentSettingsFile);
                var persistentStorage = new XmlFileStorage(persistentSettingsFile);
                ConfigManager.Configure(typeof(PersistentSettings), new FirstReadLastWriteSelector(persistentStorage), true);

                _Logger.Info("Persistent settings file configured.");
            }
        }
    }
}
