/*
 * Runs scheduled update checks through a DcfUpdater, holds each check back until the power state
 * allows it, and turns updater events into toast notifications. OnStart either disables the plugin
 * for headless mode or subscribes to scheduler expiry. Activation creates and registers the
 * updater and schedules a one-time event, which re-arms itself each time it fires. Each firing
 * waits for the updater's InitializeTask, resets the Settings flags and polls only if the power
 * rule passes. Otherwise a power-event callback and a five-minute timer, sharing _PowerCheckTimer
 * and _Counter, start the poll later.
 */
using Torritix.Obviria.Logger;
using Torritix.Obviria.Scheduler;
using Torritix.Client.Framework.AutoUpdate;
using Torritix.Client.Framework.AutoUpdate.Interfaces;
using Torritix.Client.Framework.Security.Interfaces;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Torritix.Enterprise.Client.Framework.Settings;
using LorveVan;
using LorveVan.ManagementEvent;
using RalveZa.Contract.Common;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Toast;
using RalveZa.Contract.Update;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Timers;

namespace RalveZa.Plugin.Update
{
    /// <summary>
    /// Within this namespace an unqualified EventHandler resolves to this delegate rather than
    /// System.EventHandler.
    /// </summary>
    public delegate void EventHandler(UpdateToastEvents e);

    [PluginInfo(Name = "UpdatePlugin", Version = "1.0", Id = "7c9e6679-7425-40de-944b-e07fc1f90ae7", Description = "DCF based Auto-update DO-Plugin.")]
    public sealed class Update : Plugin<Update>, IUpdate
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(Update));
        /// <summary>
        /// OnStart compares the returned policy value case-insensitively with "true".
        /// </summary>
        private static readonly Func<ConfigPolicy, string> _GetConfigPolicy = configPolicy => ConfigurationManager.GetConfigPolicy(configPolicy, "");
        private const string _SignedDllUrl = "https://updater.example/non_du/Optimizer/Production/Update";

        /// <summary>
        /// Created lazily on the first Activate and then reused, so RegisterForUpdates runs on
        /// every activation against the same instance.
        /// </summary>
        private DcfUpdater _Updater { get; set; }

        private Torritix.Client.Framework.Agent.IAgent _Agent { get; }

        private System.Timers.Timer _PowerCheckTimer;
        /// <summary>
        /// Counts timer ticks in the current power wait; CheckPowerLevel polls on the sixth tick,
        /// and DisposePowerCheckTimer resets it.
        /// </summary>
        private int _Counter = 0;

        public Update(Torritix.Client.Framework.Agent.IAgent agent) : base(agent)
        {
            _Agent = agent;
        }

        protected override void OnStart()
        {
            // Subscribes only when PluginSettings is present; otherwise interval changes never
            // reschedule.
            if (PluginSettings != null)
                PluginSettings.ValueChanged += PluginSettings_ValueChanged;

            string headlessMode = _GetConfigPolicy(ConfigPolicy.HeadlessMode);

            // In headless mode State is forced to false and locked, so OnActivate returns early
            // and no scheduler handler is attached, which means no polling ever happens.
            if ("true".Equals(headlessMode, StringComparison.OrdinalIgnoreCase))
            {
                _Logger.Info("Update:In Headless Mode - Update plugin is disabled");
                Settings.State.Value = false;
                Settings.LockState(true);
            }
            else
            {
                // This handler receives every scheduler expiry, so SchedulerTimerExpired filters
                // by event ID.
                Scheduler.EventExpired += SchedulerTimerExpired;
            }
        }

        protected override IConfigurationHandler CreateConfigurationHandler()
        {
            return new ConfigurationHandler<UpdateConfig>();
        }

        protected override void OnActivate()
        {
            if (!(bool)Settings.State.Value)
                return;
            Activate();
        }

        private void Activate()
        {
            if (_Updater == null)
                _Updater = new DcfUpdater(_Agent, _SignedDllUrl);

            // If registration fails, the plugin reports a soft dependency failure, and neither the
            // schedule nor the toast handler is set up.
            if (!_Updater.RegisterForUpdates())
            {
                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.DcfUpatePluginLoadFailure);
                return;
            }

            // Checking first stops each reactivation from pushing back an event that is already
            // pending, because InitializeScheduler would unregister it and reschedule it from now.
            if (!IsSchedulerRunning(_SchedulerEventID))
                InitializeScheduler();

            _Logger.Info("Activated Update plugin.");
            // Paired with the removal in OnDeactivate.
            _Updater.DcfUpdaterToastEventHandler += RaiseUpdaterToastEvent;
        }

        /// <summary>
        /// Null entries are skipped, because the null-conditional comparison yields false.
        /// </summary>
        private bool IsSchedulerRunning(int eventId) => Instance.Scheduler.GetEvents().Any(schedulerEvent => schedulerEvent?.EventID == (EventID)eventId);
        
        /// <summary>
        /// If an event has scheduled with same event id, then will unregister that and will reschedule 
        /// </summary>
        private void InitializeScheduler()
        {
            // The event is one-time, so periodic checking comes from re-registering on every
            // expiry. For example, an interval of 60 fires at now plus 60 minutes.
            if (IsSchedulerRunning(_SchedulerEventID))
            {
                Instance.Scheduler.UnregisterEvent(_SchedulerEventID);
            }

            Instance.Scheduler.RegisterOneTimeEvent(_SchedulerEventID, DateTime.Now.AddMinutes((int)UpdateConfig.PeriodicScanMinutesInterval));
        }

        /// <summary>
        /// Identifies this plugin's event for registration, lookup and filtering.
        /// </summary>
        private readonly int _SchedulerEventID = 500;

        private void SchedulerTimerExpired(object source, PluginSchedulerEventArgs e)
        {
            // A ContinueWith with no options runs however InitializeTask finishes. If _Updater is
            // still null, nothing runs and no new event is registered.
            _Updater?.InitializeTask.ContinueWith(task =>
            {
                try
                {
                    // Expiries of other events are ignored.
                    if (e.ScheduledEvent.EventID != (EventID)_SchedulerEventID)
                        return;
                    // The next event is rescheduled before the State check, so the chain survives
                    // while the plugin is disabled and resumes checking once it is re-enabled.
                    InitializeScheduler();

                    if (!(bool)Settings.State.Value)
                        return;

                    StartPolling();
                }
                catch (Exception ex)
                {
                    _Logger.Error("SchedulerTimerExpired:Failed to Poll/Check for updates when triggered.", ex);
                }
            });
        }

        /// <summary>
        /// Start polling for update after checking the <c>SystemPowerState</c>
        /// </summary>
        private void StartPolling()
        {
            try
            {
                // These flags are cleared before every scheduled poll so that results from an
                // earlier cycle do not carry into this one.
                if ((bool)Settings.UpdateAvailable.Value)
                {
                    Settings.UpdateAvailable.Value = false;
                }

                if ((bool)Settings.DeferredInstallation.Value)
                {
                    Settings.DeferredInstallation.Value = false;
                }

                if ((bool)Settings.UpdateInProgress.Value)
                {
                    Settings.UpdateInProgress.Value = false;
                }

                if (!(bool)Settings.UpdateFromUi.Value)
                {
                    Settings.UpdateFromUi.Value = true; //  Used to notify toaster while downloadng and installing progress,Installation satus,Restart Now/Cancel etc.
                }

                // When the power rule fails, the poll is not lost; CheckPowerLevel issues it later
                // once the battery or tick count allows.
                if(StartPowerValidationRule())
                    _Updater.StartPollRequest(false);
            }
            catch (Exception e)
            {
                _Logger.Error("SchedulerTimerExpired:Failed to Poll/Check for updates when triggered.", e);
            }
        }

        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new[] { new StaticSettingsHandler<Settings>(skipRootClassName: true) };
        }

        private void PluginSettings_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Only settings whose name ends in "TimeInterval" and whose new value parses as an int
            // trigger a reschedule. The parsed number itself is discarded, because
            // InitializeScheduler reads UpdateConfig.PeriodicScanMinutesInterval.
            var suffix = e.Name.LastPart;
            // re-schedule for new interval
            if (suffix == "TimeInterval" && e.ValueTo != null)
            {
                if (int.TryParse(e.ValueTo.ToString(), out int _))
                {
                    InitializeScheduler();
                }
            }
        }

        /// <summary>
        /// The guards are checked in order, and each refusal returns false. If the status is still
        /// PollForAvailableUpdates, the method polls first instead of downloading. An exception
        /// from the updater is logged, and the method returns false.
        /// </summary>
        public bool StartDownloadAndInstallUpdate()
        {
            if (!(bool)Settings.State.Value)
            {
                _Logger.Info("Update plugin state is disabled. Not creating a new request for install and update.");
                return false;
            }

            if ((bool)Settings.UpdateInProgress.Value)
            {
                _Logger.Info("Update is already in progress. Not creating a new request for install and update.");
                return false;
            }

            if ((bool)Settings.AutoApply.Value)
            {
                _Logger.Info("Auto apply is set. Not creating a new request for install and update.");
                return false;
            }

            if (!(bool)Settings.UpdateAvailable.Value)
            {
                _Logger.Info("No update is available");
                return false;
            }
            try
            {
                if((AutoUpdateStatus)Settings.DcfAutoUpdateStatus.Value == AutoUpdateStatus.PollForAvailableUpdates)
                   return _Updater.StartPollRequest(true);
                else
                    return _Updater.StartDownloadAndInstallRequest();
            }
            catch(Exception e)
            {
                _Logger.Error("Failed to Download And Install Update", e);
            }
            return false;
        }

        public bool IsUpdateAvailable()
        {
            // An update counts as offerable only when it is available, not deferred and not
            // already installing.
            return ((bool)Settings.UpdateAvailable.Value && !(bool)Settings.DeferredInstallation.Value && !(bool)Settings.UpdateInProgress.Value);
        }

        public void SetDeferredInstallation(bool value)
        {
            Settings.DeferredInstallation.Value = value;
        }

        protected override void OnUserAction(ActionInfo actionInfo)
        {
            _Logger.Info("Update plugin: User has sent action information" + actionInfo.Action + " from toast");
            // The action must be a ToastAction member name, or Enum.Parse throws. Both the action
            // and the friendly name must match before an install starts.
            if ((ToastAction)Enum.Parse(typeof(ToastAction), actionInfo.Action) == ToastAction.UpdateNow && actionInfo.FriendlyName == "UpdateNotification")
            {
                // Clearing this flag makes a later Completed toast include the launch button in
                // RaiseUpdaterToastEvent.
                Settings.UpdateFromUi.Value = false; //  Used to notify toaster while downloadng and installing progress,Installation satus,Restart Now/Cancel etc.
                StartDownloadAndInstallUpdate();
            }

        }

        protected override void OnDeactivate()
        {
            // The handler is removed only when the updater exists and has handlers attached.
            if (_Updater?.DcfUpdaterToastEventHandler != null)
            {
                _Updater.DcfUpdaterToastEventHandler -= RaiseUpdaterToastEvent;
            }
        }

        /// <summary>
        /// This value must match the literal checked in OnUserAction, or UpdateNow clicks are
        /// ignored.
        /// </summary>
        private string friendlyName = "UpdateNotification";
        private string contract = "IUpdate";
        private string updateNowButtonText = "Toast_Updates_Button1";
        private string LaunchDOButtonText = "Toast_Updates_Button2";

        private void RaiseUpdaterToastEvent(UpdateToastEvents e)
        {
            // The toast key is built from the enum name; for example, Failure gives
            // "Toast_Updates_Failure". Every toast gets a fresh Guid.
            GenericToastTemplate template = new GenericToastTemplate(Guid.NewGuid(), friendlyName, contract, "Toast_Updates_" + e.ToString(), "",false);

            if (e == UpdateToastEvents.Available)
            { // for available, application being managed and  non-managed
                // The action string "UpdateNow" is parsed back by OnUserAction when the user
                // clicks the button.
                template.AddButton(updateNowButtonText, ToastAction.UpdateNow.ToString());
                
            }
            //for completed, application was non-managed, managed application will reboot by itself
            else if (e == UpdateToastEvents.Completed && (false == (bool)Settings.UpdateFromUi.Value))
            {
                template.AddButton(LaunchDOButtonText, ToastAction.UpdateLaunchRalveZa.ToString());
            }
            else if (e == UpdateToastEvents.Failure)
            {
                // TimeSpan(1, 0, 0, 0) is one day. InProgress toasts get no button and no custom
                // expiry.
                template.Expiry = new TimeSpan(1, 0, 0, 0);
            }

            // If CommandRouter or the toast service is unavailable, the toast is dropped without
            // logging.
            IToast toast = CommandRouter?.Get<IToast>();

            if (toast != null)
            {
                var Toast = template.ToToast();
               
                toast.Add(Toast);
            }
        }

        /// <summary>
        /// Used to check for battery level before start polling for update when AC not connected
        /// </summary>
        /// <returns>Return true when AC connected or battery level is above 20 %,else add event to listener </returns>
        private bool StartPowerValidationRule()
        {
            try
            {
                // Power status is a fraction and must be strictly above 0.2; for example, 0.35
                // passes but exactly 0.20 does not. The log messages multiply the fraction by 100
                // to show a percentage.
                if (_SystemPowerState.IsSystemOnAC())
                {
                    return true;
                }
                if (_SystemPowerState.GetPowerStatus() > _BetteryInitialLimit)
                {
                    return true;
                }

                // The callback stays registered until DisposePowerCheckTimer removes it after a
                // poll, so each later AC/DC change re-evaluates the timer.
                _AddPowerEventArrivedCallback(PowerManagementEventArrived);
                return false;
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(StartPowerValidationRule)}:Failed to start the rule engine which checks for power level to reached  {(_BetteryInitialLimit * 100)} %", ex);
                // On any failure the poll is skipped for this cycle and no callback is registered.
                return false;
            }
        }

        /// <summary>
        /// These delegates wrap SystemPowerWatcher's static add and remove methods. The start
        /// threshold (0.2) sits below the timer threshold (0.22), so once a wait begins the battery
        /// must climb a further two points before polling.
        /// </summary>
        private readonly Action<EventArrivedEventHandler> _AddPowerEventArrivedCallback = SystemPowerWatcher.AddEventArrivedCallback;
        readonly Action<EventArrivedEventHandler> _RemovePowerEventArrivedCallback = SystemPowerWatcher.RemoveEventArrivedCallback;

        /// <summary>
        /// Battery level to start polling for update
        /// </summary>
        private readonly double _BetteryInitialLimit = 0.2;

        /// <summary>
        /// Battery level to stop timer check for poll update
        /// </summary>
        private readonly double _BetteryActualUpdateLimit = 0.22;
        readonly public ISystemPowerState _SystemPowerState = new SystemPowerState();

        private void PowerManagementEventArrived(object sender, EventArrivedEventArgs e)
        {
            // when the power connected or disconnected, it produce multiple events and the event type suppose to be handled only when  the EventType is "10"(AC power status change)
            foreach (PropertyData pd in e.NewEvent.Properties)
            {
                // Only the first EventType property equal to 10 triggers evaluation, after which
                // scanning stops. A null value converts to 0 and is ignored.
                if ((pd.Name == "EventType") && (Convert.ToInt32(pd.Value) == 10))
                {
                    EvalPowerChange();
                    return;
                }
            }
        }

        /// <summary>
        /// To check power level when adapter is changed
        /// </summary>
        private void EvalPowerChange()
        {
            try
            {
                // On AC, a paused timer is re-enabled; otherwise StartPowerCheckTimer creates one
                // or returns because one is already running.
                if (_SystemPowerState.IsSystemOnAC())
                {
                    if (_PowerCheckTimer != null && (!_PowerCheckTimer.Enabled))
                    {
                        _PowerCheckTimer.Enabled = true;
                    }
                    else
                        StartPowerCheckTimer();
                    _Logger.Info($"{nameof(PowerManagementEventArrived)}:Started waiting for power level to reach  {(_BetteryInitialLimit * 100)} % with AC event.");
                }
                else
                {
                    // On DC the timer is paused but not disposed, and _Counter is kept, so
                    // counting continues when AC returns.
                    if (_PowerCheckTimer != null && (_PowerCheckTimer.Enabled))
                    {
                        _Logger.Info($"{nameof(PowerManagementEventArrived)}:Stopped waiting for power level to reach  {(_BetteryInitialLimit * 100)} % with DC event.");
                        _PowerCheckTimer.Enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(PowerManagementEventArrived)}:Failed to check for power level to reached  {(_BetteryInitialLimit * 100)} % when power adapter has changed", ex);
            }
        }

        /// <summary>
        /// To start the timer for 5 min to check the battery level
        /// </summary>
        private void StartPowerCheckTimer()
        {
            // Prevents a second timer while one is running, which would double the tick rate and
            // the counter.
            if (_PowerCheckTimer != null && _PowerCheckTimer.Enabled)
                return;

            _Logger.Info("Initializing the timer to wait for power level to reach 22 %.");

            // 5 minutes= 300000 ms
            _PowerCheckTimer = new System.Timers.Timer(300000);
            _PowerCheckTimer.Elapsed += CheckPowerLevel;
            // AutoReset makes the timer tick repeatedly until DisposePowerCheckTimer stops it.
            _PowerCheckTimer.AutoReset = true;
            _PowerCheckTimer.Enabled = true;
        }

        /// <summary>
        /// Timer event triggers for every 5 min and checks for power level
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckPowerLevel(object sender, ElapsedEventArgs e)
        {
            try
            {
                _Counter++;
                // The timer polls once the battery reaches at least 0.22, or on the sixth tick
                // (about 30 minutes of AC time) regardless of level. For example, 0.18 on ticks 1
                // to 5 still polls on tick 6.
                if (_SystemPowerState.GetPowerStatus() >= _BetteryActualUpdateLimit || _Counter == 6)
                {
                    // The timer and callback are torn down before the poll, so no further tick or
                    // power event can poll again for this wait.
                    DisposePowerCheckTimer();
                    _Logger.Info($"{nameof(CheckPowerLevel)}:Started polling for update as power level has reached to  {(_BetteryInitialLimit * 100)} % in { _Counter * 5 } minutes.");
                    _Updater.StartPollRequest(false);
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"{nameof(CheckPowerLevel)}:Failed to check for power level ( {_BetteryInitialLimit * 100} %) in every 5 minutes.", ex);
            }
        }

        /// <summary>
        /// To unbsubscribe from listener and dispose the timer
        /// </summary>
        private void DisposePowerCheckTimer()
        {
            // Removing the callback first stops power events from recreating the timer, and
            // resetting the counter gives the next wait a fresh count.
            _RemovePowerEventArrivedCallback?.Invoke(PowerManagementEventArrived);
            _Counter = 0;
            if (_PowerCheckTimer == null)
                return;

            _PowerCheckTimer.Enabled = false;
            _PowerCheckTimer.Stop();
            _PowerCheckTimer.Dispose();
            // Setting the field to null lets a later EvalPowerChange build a new timer through
            // StartPowerCheckTimer.
            _PowerCheckTimer = null;

            _Logger.Info($"{nameof(DisposePowerCheckTimer)}:Stopped the timer which was checking for power level ({_BetteryInitialLimit * 100} %).");
        }

    }
    /// <summary>
    /// Callers treat GetPowerStatus as a fraction and compare it with 0.2 and 0.22.
    /// </summary>
    public interface ISystemPowerState
    {
        bool IsSystemOnAC();
        float GetPowerStatus();
    }

    /// <summary>
    /// Member names travel as toast action strings and are parsed back with Enum.Parse, so renaming
    /// a member breaks that round trip.
    /// </summary>
    public enum ToastAction
    {
        UpdateNow = 0,
        UpdateLaunchRalveZa = 1,
    }

    /// <summary>
    /// Member names form the toast key suffix after "Toast_Updates_", so renaming a member changes
    /// the key.
    /// </summary>
    public enum UpdateToastEvents
    {
        Available = 0,
        InProgress = 1,
        Completed = 2,
        Failure = 3,
    }

}
