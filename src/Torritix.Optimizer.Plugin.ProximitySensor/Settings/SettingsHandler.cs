/*
 * Validates and applies two settings of a proximity sensor plugin: an on/off feature state and a
 * snooze duration in minutes. ValidateStateValue checks that the backing Windows service is
 * available and then calls ChangeServiceStates to start, restart or stop it; when the feature is
 * turned on, it also asks the human presence client for options. ValidateSnoozeValue turns the
 * lock setting off and arms the shared static Timer. When that timer fires, SnoozeTimerCallback
 * turns the lock back on, resets the stored snooze to 0 and notifies the UI through the client
 * annunciator. Failures return Fail results whose codes depend on the service type, and some of
 * ValidateStateValue's failure paths reset both settings through DeActivatePlugin.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using RalveZa.Plugin.ProximitySensor.Constants;
using RalveZa.Plugin.ProximitySensor.Container;
using RalveZa.Plugin.ProximitySensor.Library;
using ClientAnnunciator  = RalveZa.Contract.ClientAnnunciator;
using ProximitySensorService = RalveZa.Contract.ProximitySensor;

namespace RalveZa.Plugin.ProximitySensor.Settings
{
    /// <summary>
    /// Holds no instance state. Timer is the only mutable shared field; ValidateSnoozeValue
    /// replaces it, ChangeServiceStates(false) disposes it, and SnoozeTimerCallback reads it.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class SettingsHandler
    {
        #region Private Properties

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(SettingsHandler));
        
        #endregion

        #region Public Properties

        /// <summary>
        /// One-shot snooze timer, created with period 0 by ValidateSnoozeValue and null until the
        /// first snooze. It is disposed when a new snooze replaces it, when a snooze is cancelled
        /// with 0, and when the service is stopped by ChangeServiceStates(false).
        /// </summary>
        public static Timer Timer;
        #endregion

        #region Public Methods

        /// <summary>
        /// Applies a requested feature state and returns success without touching the service if
        /// nothing needs changing. Otherwise ChangeServiceStates does the work, and a true request
        /// must also leave the service running afterwards. Settings.State is written here only
        /// through DeActivatePlugin.
        /// </summary>
        public static Contract.Result
            ValidateStateValue(bool value)
        {
            Contract.Result settingsResult;

            if (ProximitySensorConfiguration.WindowsServiceManager.IsServiceAvailable())
            {
                // Example: value true with State true succeeds at once, even if the service is
                // stopped. Value false with State false succeeds only if the service is not
                // running, so a running service is still stopped below.
                if (value.Equals((bool)Settings.State.Value) && (value || !ProximitySensorConfiguration.WindowsServiceManager.IsServiceRunning()))
                {
                    return Contract.Settings.SettingsChangeResult.Success();
                }
                else
                {
                    // ChangeServiceStates returns false both when it fails and when it had nothing
                    // to do, and both cases lead to the Fail result after this block.
                    if (ChangeServiceStates(value))
                    {
                        _Logger.Info(string.Format("{0} - Attempting to change the setting State with {1} succeeded.",
                                             Plugin<ProximitySensor>.Instance.PluginName, value));

                        // value is already a bool, so this is the same as testing value.
                        if (Convert.ToBoolean(value))
                        {
                            // Re-checks the service after the start or restart. The options
                            // request is made only once the service is confirmed running.
                            if (ProximitySensorConfiguration.WindowsServiceManager.IsServiceRunning())
                            {
                                ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.GetOptions(
                                       Library.SettingsWrapper.GetIntelFeatureType(Library.SettingsWrapper.IntelFeatureType.WAKE));
                                return settingsResult = Contract.Settings.SettingsChangeResult.Success();
                            }
                            else
                            {
                                // If a true request leaves the service not running,
                                // DeActivatePlugin resets State to false and snooze to 0, and the
                                // request fails.
                                _Logger.Error(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - ",
                                                         Plugin<ProximitySensor>.Instance.Service.GetEnumDescription(), " is not running."));
                                DeActivatePlugin();
                                return Contract.Settings.SettingsChangeResult.Fail(RalveZa.Contract.FailCode.ProximitySensorStateNotChanged,
                                                 new RalveZa.Contract.DisplayableValue<string>(Plugin<ProximitySensor>.Instance.Service.GetEnumDescription() + " is not running when feature state is attempted to be enabled."));
                            }
                        }
                        else
                        {
                            // A false request succeeds here only after ChangeServiceStates stopped
                            // a running service.
                            return settingsResult = Contract.Settings.SettingsChangeResult.Success();
                        }
                    }
                    // Reached whenever ChangeServiceStates returned false.
                    _Logger.Info(string.Format("{0} - Feature state change value: {1} not changed.",
                                                   Plugin<ProximitySensor>.Instance.PluginName, value));
                    return Contract.Settings.SettingsChangeResult.Fail(
                                     RalveZa.Contract.FailCode.ProximitySensorStateNotChanged,
                                     new RalveZa.Contract.DisplayableValue<string>(
                                                 "Attempting to change the setting State failed."));
                }
            }
            else
            {
                // When the service is unavailable, the settings are reset. The fail code names
                // IUAS for that service type and ICSS for any other.
                DeActivatePlugin();
                return Contract.Settings.SettingsChangeResult.Fail(Plugin<ProximitySensor>.Instance.Service == ServiceType.IUAS ? RalveZa.Contract.FailCode.ProximitySensorIUASUnavailable : RalveZa.Contract.FailCode.ProximitySensorICSSUnavailable);
            }
        }

        /// <summary>
        /// Applies a snooze duration in minutes, and both cases need the service available and
        /// Running. A nonzero value needs the lock setting enabled; it disables the lock and starts
        /// a timer that turns it back on after that many minutes. Zero cancels a snooze unless the
        /// stored SnoozeTimer is already 0. Settings.SnoozeTimer itself is not written here.
        /// </summary>
        public static Contract.Result ValidateSnoozeValue(int value)
        {
            if (ProximitySensorConfiguration.WindowsServiceManager.IsServiceAvailable())
            {
                if (ProximitySensorConfiguration.WindowsServiceManager.GetCurrentServiceStatus() == ServiceControllerStatus.Running)
                {
                    if (value != 0)
                    {
                        // While a snooze is pending, the lock setting is disabled, so a second
                        // nonzero request takes the Fail branch instead of stacking another timer.
                        if (ProximitySensorConfiguration.HumanPresenceClient.LockSettings.GetIsEnabled())
                        {
                            _Logger.Info(string.Format("{0} - Lock Timer Value changing to {1}", Plugin<ProximitySensor>.Instance.PluginName, value));
                            ProximitySensorConfiguration.HumanPresenceClient.LockSettings.SetIsEnabled(false);

                            // Disposes any earlier timer before the field is overwritten, so only
                            // one snooze timer object is live.
                            Timer?.Dispose();
                            // Example: value 15 gives 15 minutes, or 900000 ms, as the due time;
                            // period 0 makes it fire once. Convert.ToInt32 throws
                            // OverflowException from 35792 minutes up, and a negative value gives
                            // a negative due time that the Timer constructor rejects with
                            // ArgumentOutOfRangeException.
                            Timer = new Timer(SnoozeTimerCallback, null,
                                              Convert.ToInt32(TimeSpan.FromMinutes(Convert.ToDouble(value)).TotalMilliseconds),
                                              0);
                        }
                        else
                        {
                            _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - Snooze Timer not changed as it is already set and/or Walk Away Lock value is false.");
                            return Contract.Settings.SettingsChangeResult.Fail(RalveZa.Contract.FailCode.ProximitySensorSnoozeTimerNotChanged,
                                                     new RalveZa.Contract.DisplayableValue<string>("Proximity Sensor Snooze Timer not changed as it is already set and/or Walk Away Lock value is false."));
                        }
                    }
                    else
                    {
                        // A 0 request when the stored snooze is already 0 means there is no snooze
                        // to cancel, so it fails.
                        if (value.Equals((int)Settings.SnoozeTimer.Value))
                        {
                            _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " -  Snooze Timer not changed as it is already set and/or Walk Away Lock value is false.");
                            return Contract.Settings.SettingsChangeResult.Fail(RalveZa.Contract.FailCode.ProximitySensorSnoozeTimerNotChanged,
                                                     new RalveZa.Contract.DisplayableValue<string>("Proximity Sensor Snooze Timer not changed as it is already set and/or Walk Away Lock value is false."));
                        }
                        _Logger.Info(string.Format("{0} - Lock Timer Value changing to {1}", Plugin<ProximitySensor>.Instance.PluginName, value));
                        // Cancelling disposes the pending timer before the lock is turned back on
                        // here instead of in the callback.
                        Timer?.Dispose();
                        ProximitySensorConfiguration.HumanPresenceClient.LockSettings.SetIsEnabled(true);
                    }
                }
                else
                {
                    // The service exists but is not Running, so the fail code is the stopped
                    // variant for IUAS or ICSS.
                    return Contract.Settings.SettingsChangeResult.Fail(Plugin<ProximitySensor>.Instance.Service == ServiceType.IUAS ? RalveZa.Contract.FailCode.ProximitySensorIUASStopped 
                                                                                        : RalveZa.Contract.FailCode.ProximitySensorICSSStopped,
                                                            new RalveZa.Contract.DisplayableValue<string>(Plugin<ProximitySensor>.Instance.PluginName + " - " + Plugin<ProximitySensor>.Instance.Service.GetEnumDescription() + " is not running."));

                }
            }
            else
            {
                return Contract.Settings.SettingsChangeResult.Fail(Plugin<ProximitySensor>.Instance.Service == ServiceType.IUAS ? RalveZa.Contract.FailCode.ProximitySensorIUASUnavailable : RalveZa.Contract.FailCode.ProximitySensorICSSUnavailable);
            }
            // Reached after a snooze has been armed or cancelled.
            return Contract.Settings.SettingsChangeResult.Success();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Drives the Windows service toward the requested state and returns true only if it acted
        /// and the service ended as wanted. For true, a Stopped service is enabled if disabled and
        /// then started; any other status restarts the service only when the stored State is false.
        /// For false, a running service is stopped and the snooze timer disposed.
        /// </summary>
        private static bool ChangeServiceStates(bool settingsPluginState)
        {
            if (settingsPluginState)
            {
                if (ProximitySensorConfiguration.WindowsServiceManager.GetCurrentServiceStatus() == ServiceControllerStatus.Stopped)
                {
                    if (ProximitySensorConfiguration.WindowsServiceManager.IsServiceDisabled())
                    {
                        ProximitySensorConfiguration.WindowsServiceManager.EnableService();
                    }
                    try
                    {
                        // StartService runs on a thread-pool task, so t completes when
                        // StartService returns. The IsServiceRunning check below is what confirms
                        // the service actually came up.
                        Task t = Task.Factory.StartNew(() =>
                        {
                            return ProximitySensorConfiguration.WindowsServiceManager.StartService();
                        });
                        // This wait always lasts the full 10 seconds, even if the start returns at
                        // once. A task still unfinished after that is treated as a failure and is
                        // left running.
                        Task.Delay(TimeSpan.FromSeconds(10)).Wait();
                        if (t.IsCompleted && t.Status == TaskStatus.RanToCompletion)
                        {
                            if (ProximitySensorConfiguration.WindowsServiceManager.IsServiceRunning())
                            {
                                _Logger.Debug(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - ", 
                                                                Plugin<ProximitySensor>.Instance.Service.GetEnumDescription(), 
                                                                " is started."));
                                return true;
                            }
                            else
                            {
                                _Logger.Debug(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - ", 
                                                                Plugin<ProximitySensor>.Instance.Service.GetEnumDescription(), " is not started."));
                                return false;
                            }                           
                        }
                        else
                        {
                            _Logger.Debug(string.Format("{0} - Task status faulted or cancelled when attempting to stop {1}",
                                           Plugin<ProximitySensor>.Instance.PluginName, Plugin<ProximitySensor>.Instance.Service));
                            return false;
                        }
                        
                    }
                    catch (System.ServiceProcess.TimeoutException ex)
                    {
                        // Exceptions thrown inside the started task fault t instead of reaching
                        // these handlers; those cases take the status branch above.
                        _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - Timeout exception occurred while attempting to perform this operation. Please restart DO service.", ex);
                        return false;
                    }
                    catch (Exception ex)
                    {
                        _Logger.Error(string.Format("{0} - Some error occurred when starting the {1}.", 
                                                        Plugin<ProximitySensor>.Instance.PluginName,
                                                        Plugin<ProximitySensor>.Instance.Service), ex);
                        return false;
                    }
                }
                else
                {
                    // Here the service is in a status other than Stopped, either running or
                    // pending. If the stored State is false it is restarted by a stop followed by
                    // a start; otherwise nothing is done and false is returned.
                    if (!(bool)Settings.State.GetValue())
                    {
                        Task stopTask = ProximitySensorConfiguration.WindowsServiceManager.StopService();
                        // Checks before Wait so that a task already faulted or cancelled returns
                        // false. Wait would throw AggregateException for those states.
                        if (stopTask.Status == TaskStatus.Faulted || stopTask.Status == TaskStatus.Canceled)
                        {
                            _Logger.Debug(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - Task status faulted or cancelled when attempting to stop ", Plugin<ProximitySensor>.Instance.Service.GetEnumDescription()));
                            return false;
                        }
                        // If the task faults or is cancelled during this wait, Wait throws and the
                        // exception propagates to the caller.
                        stopTask.Wait();
                        if (stopTask.Status == TaskStatus.RanToCompletion)
                        {
                            _Logger.Debug(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - ",
                                                                Plugin<ProximitySensor>.Instance.Service.GetEnumDescription()
                                                                , " is stopped."));
                        }
                        else
                        {
                            _Logger.Debug(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - ",
                                                                Plugin<ProximitySensor>.Instance.Service.GetEnumDescription(), " is not stopped."));
                            return false;
                        }
                        // The start begins only after the stop has finished, so the restart runs
                        // in order.
                        Task startTask = ProximitySensorConfiguration.WindowsServiceManager.StartService();
                        if (startTask.Status == TaskStatus.Faulted || startTask.Status == TaskStatus.Canceled)
                        {
                            _Logger.Debug(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - Task status faulted or cancelled when attempting to start ", Plugin<ProximitySensor>.Instance.Service.GetEnumDescription() , "."));
                            return false;
                        }
                        startTask.Wait();
                        if (startTask.Status == TaskStatus.RanToCompletion)
                        {
                            _Logger.Debug(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - ",
                                                               Plugin<ProximitySensor>.Instance.Service.GetEnumDescription()
                                                               , " is started."));
                            return true;
                        }
                        else
                        {
                            _Logger.Debug(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - ",
                                                                Plugin<ProximitySensor>.Instance.Service.GetEnumDescription(), " is stopped."));
                            return false;
                        }
                    }
                    else
                    {
                        _Logger.Info(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - Service is already running. No action would be performed on changing the state."));
                        return false;
                    }
                }
            }
            else
            {
                // Example: with value false, State true and the service not running, the else
                // branch returns false, which ValidateStateValue reports as a failure.
                if (ProximitySensorConfiguration.WindowsServiceManager.IsServiceRunning())
                {
                    // The flag is set before the stop is attempted and stays set even if the stop
                    // then fails.
                    Plugin<ProximitySensor>.Instance.IsServiceStoppedByUser = true;
                    Task stopTask = ProximitySensorConfiguration.WindowsServiceManager.StopService();
                    if (stopTask.Status == TaskStatus.Faulted || stopTask.Status == TaskStatus.Canceled)
                    {
                        _Logger.Debug(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - Task status faulted or cancelled when attempting to stop ", 
                                                          Plugin<ProximitySensor>.Instance.Service.GetEnumDescription(), "."));
                        return false;
                    }
                    stopTask.Wait();
                    if (stopTask.Status == TaskStatus.RanToCompletion)
                    {
                        _Logger.Debug(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - ",
                                                                Plugin<ProximitySensor>.Instance.Service.GetEnumDescription()
                                                                , " is stopped."));
                    }
                    else
                    {
                        _Logger.Debug(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - ",
                                                                Plugin<ProximitySensor>.Instance.Service.GetEnumDescription(), " is not stopped."));
                        return false;
                    }
                    // Stopping the service also disposes any pending snooze timer. The lock
                    // setting is not restored here.
                    Timer?.Dispose();
                    return true;
                }
                else
                {
                    _Logger.Info(string.Concat(Plugin<ProximitySensor>.Instance.PluginName, " - Service is already stopped or disabled. No action would be performed on changing the state."));
                    return false;
                }
            }
        }

        /// <summary>
        /// Method to deactivate the plugin.
        /// </summary>
        private static void DeActivatePlugin()
        {
            // The log reports ProximityPluginState as it stands; this method changes only the two
            // settings below.
            _Logger.Error(string.Format("{0} - Service is not available or running. Plugin state is updated to {1}.", 
                                            Plugin<ProximitySensor>.Instance.PluginName, 
                                            Plugin<ProximitySensor>.Instance.ProximityPluginState));
            // Timer is not touched here, so a pending snooze still fires later and turns the lock
            // back on.
            Settings.State.Value = false;
            Settings.SnoozeTimer.SetValue(0);
        }

        /// <summary>
        /// Runs on a thread-pool thread when the one-shot timer fires. It turns the lock back on,
        /// disarms the timer, clears the stored snooze and tells the UI which snooze value expired.
        /// </summary>
        private static void SnoozeTimerCallback(object state)
        {
            ProximitySensorConfiguration.HumanPresenceClient.LockSettings.SetIsEnabled(true);
            // Stops further firing without disposing. It reads the static field, so it acts on
            // whichever timer is current at that moment.
            Timer.Change(Timeout.Infinite, Timeout.Infinite);
            // The value must be read before it is reset; swapping these lines would send 0 to the
            // UI.
            int snoozeTimerValue = (int)Settings.SnoozeTimer.Value;
            Settings.SnoozeTimer.SetValue(0);
            SendSnoozeExpirationToGui(snoozeTimerValue);
            _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - Toast notification is sent to UI on snooze expired.");
        }

        /// <summary>
        /// Method to send the snooze value expired to UI to show the Toast notification 
        /// </summary>
        private static void SendSnoozeExpirationToGui(int snoozeTimerValue)
        {
            try
            {
                // The message names the IProximitySensor contract and carries one changed setting,
                // IProximitySensor.SnoozeTimer, with the pre-reset snooze value and 0.
                ClientAnnunciator.SettingsChangedMessage message = new ClientAnnunciator.SettingsChangedMessage(typeof(ProximitySensorService.IProximitySensor), new System.Collections.Generic.List<ClientAnnunciator.ChangedSettings>()
                {
                    new ClientAnnunciator.ChangedSettings(new Contract.Settings.SettingsName("IProximitySensor.SnoozeTimer"), snoozeTimerValue, 0)
                });
                // Each send result is only logged; nothing is retried, and the callback goes on
                // either way.
                switch (Plugin<ProximitySensor>.Instance.clientAnnunciator.SendMessage(message))
                {
                    case ClientAnnunciator.SendMessageResult.Succeeded:
                        _Logger.Info(Plugin<ProximitySensor>.Instance.PluginName + " - Message is sent to UI about the expiration of snooze timer.");
                        break;
                    case ClientAnnunciator.SendMessageResult.NoListeners:
                        _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - No message is sent to UI as there are no active listeners.");
                        break;
                    case ClientAnnunciator.SendMessageResult.FailedToDispatchByClient:
                        _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - No message is sent to UI as failed to dispatch by client.");
                        break;
                    case ClientAnnunciator.SendMessageResult.FailedToCommunicateToClient:
                        _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - No message is sent to UI as a failure occurred when trying to communicate to client.");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from building the message, is logged and swallowed
                // here, so it does not escape the timer callback, where an unhandled exception
                // would end the process.
                _Logger.Error(Plugin<ProximitySensor>.Instance.PluginName + " - Exception occurred in SendSnoozeExpirationToGui() method.", ex);
            }
        }
        #endregion
    }
}
