/*
 * Reads and writes the lock-related options of a presence-sensing service through three loosely
 * typed collaborators passed into the constructor: a feature-events object that fetches option
 * snapshots, a link manager that writes one option per call and returns a task, and a listener
 * that is reset before each read and supplies error details after failed timer writes. Every
 * setter first refuses when the global state setting is false, then reads the current value
 * through its matching getter and writes only when that value differs. Each write is checked for
 * an already faulted or canceled task, then waited on synchronously, and a failure becomes a
 * failed settings result.
 */
using System;
using System.Threading.Tasks;

using RalveZa.Contract;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.ProximitySensor.Library;
using RalveZa.Plugin.ProximitySensor.Settings;
using RalveZa.Plugin.ProximitySensor.Constants;

using Torritix.Obviria.Logger;
using PluginFramework = Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Extension;

namespace RalveZa.Plugin.ProximitySensor.FeatureSettings
{

    public class LockSettings
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(LockSettings));

        /// <summary>
        /// The three collaborators are dynamic, so every member called on them is bound at run
        /// time; a renamed member or mismatched argument list fails with a runtime binder exception
        /// rather than a compile error.
        /// </summary>
        private readonly dynamic _FeatureListener;
        private readonly dynamic _ClientCallBackLinkManager;
        private readonly dynamic _FeatureEvents;


        /// <summary>
        /// Constructor. 
        /// </summary>
        public LockSettings(object featureEvents, object featureCallback, object clientBackendLinkManager)
        {
            _FeatureEvents = featureEvents;
            _FeatureListener = featureCallback;
            _ClientCallBackLinkManager = clientBackendLinkManager;
        }

        /// <summary>
        /// Blocks until the task finishes, swallowing the AggregateException that Wait throws on
        /// fault or cancellation, and reports true only for RanToCompletion, so callers can branch
        /// on the result instead of catching.
        /// </summary>
        private static bool WaitQuietly(Task task)
        {
            try
            {
                task.Wait();
            }
            catch (AggregateException)
            {
            }
            return task.Status == TaskStatus.RanToCompletion;
        }

        /// <summary>
        /// Turns Walk-Away Lock on/off by calling Human Presence's API.
        /// </summary>
        /// <param name="value">type bool</param>
        /// <returns> Success/Failure </returns>
        public Result SetIsEnabled(bool value)
        {
            // Used only to word the log messages below.
            string tempMessage = (value == true) ? "Enabling" : "Disabling";
            try
            {
                // The state value is unboxed to bool; a value that is not a boxed bool throws,
                // which here lands in the outer catch and becomes a SetOptionsException failure.
                if (!(bool)Settings.Settings.State.Value)
                {
                    return SettingsChangeResult.Fail(FailCode.ProximitySensorStateFalseNotification);
                }
                else if (GetIsEnabled() != value)
                {
                    // Reached only when the service's current state differs from the request; an
                    // equal state returns success without any write. The check below catches a
                    // task that is already faulted or canceled when it comes back.
                    Task task = _ClientCallBackLinkManager.SetOptionByFeature(Library.SettingsWrapper.GetIntelFeatureType(Library.SettingsWrapper.IntelFeatureType.LOCK), Library.SettingsWrapper.GetIntelFeatureProperty(Library.SettingsWrapper.IntelFeatureProperty.FeatureEnabled), value, Library.SettingsWrapper.GetIntelSettingAccessType(Library.SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    if (task.Status == TaskStatus.Faulted || task.Status == TaskStatus.Canceled)
                    {
                        return SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for Walk Away Lock."));
                    }
                    // Plain Wait rather than WaitQuietly: if the task faults now, Wait throws and
                    // the outer catch returns the SetOptionsException code instead of
                    // OperationFailed.
                    task.Wait();
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        _Logger.Info($"{PluginFramework.Plugin<ProximitySensor>.Instance.PluginName} - {tempMessage} Walk Away Lock succeeded.");
                    }
                    else
                    {
                        _Logger.Info($"{PluginFramework.Plugin<ProximitySensor>.Instance.PluginName} - {tempMessage} Walk Away Lock failed.");
                        return SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for Walk Away Lock."));
                    }
                }
                else
                {
                    return SettingsChangeResult.Success();
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"{PluginFramework.Plugin < ProximitySensor>.Instance.PluginName} - {tempMessage} Walk Away Lock failed due to {PluginFramework.Plugin<ProximitySensor>.Instance.Service.GetEnumDescription()} exception", ex);
                return SettingsChangeResult.Fail(FailCode.ProximitySensorSetOptionsException, new DisplayableValue<string>("Failed to set the value for Walk Away Lock."));
            }
            // Reached after a write that ran to completion.
            return SettingsChangeResult.Success();
        }

        /// <summary>
        /// Gets the current state of Walk-Away Lock by calling Human Presence's API.
        /// </summary>
        /// <returns>type bool</returns>
        public bool GetIsEnabled()
        {
            // Clears the listener before each fetch, as every getter in this class does.
            _FeatureListener.Reset();
            var x = _FeatureEvents.GetOptions(_ClientCallBackLinkManager, Library.SettingsWrapper.GetIntelFeatureType(Library.SettingsWrapper.IntelFeatureType.LOCK));
            // Only the two known lock-feature types are accepted; any other result, including
            // null, reads as disabled.
            if (x is HumanPresenceServiceClient.LockFeatures || x is ContextSensingClient.LockFeatures)
            {
                _Logger.Info($"{PluginFramework.Plugin<ProximitySensor>.Instance.PluginName} - WAL Enabled: {x.WALEnabled}");
                return x.WALEnabled;
            }
            return false;
        }

        /// <summary>
        /// Sets Lock Timer by calling Human Presence's API.
        /// </summary>
        /// <param name="value">type int</param>
        /// <returns>Success/Failure</returns>
        public Result SetLockTimer(int value)
        {
            // Unlike SetIsEnabled, this method has no catch, so a failed cast here or an exception
            // from the collaborators reaches the caller.
            if (!(bool)Settings.Settings.State.Value)
            {
                return SettingsChangeResult.Fail(FailCode.ProximitySensorStateFalseNotification);
            }
            // GetLockTimer reports seconds, so the request is compared in seconds; an unchanged
            // timer returns success without writes.
            if (GetLockTimer() != value)
            {
                // Seconds to milliseconds, e.g. 60 becomes 60000.
                var lockTimerMs = TimeSpan.FromSeconds(Convert.ToDouble(value)).TotalMilliseconds;
                int preDimIntervalMs;
                // Chooses the first interval from the requested timer: 30 gives 10000, 60 gives
                // 25000, and every other value gives 55000.
                switch (value)
                {
                    case 30:
                        preDimIntervalMs = 10000;
                        break;
                    case 60:
                        preDimIntervalMs = 25000;
                        break;
                    default:
                        preDimIntervalMs = 55000;
                        break;
                }
                var notPresentDimTarget = 0;

                // The value chosen above is written to the LockAfterDimInterval property; the
                // remainder of the timer goes to PreDimInterval in the next write, and
                // GetLockTimer adds both back together with 5000.
                Task task = _ClientCallBackLinkManager.SetOptionByFeature(Library.SettingsWrapper.GetIntelFeatureType(Library.SettingsWrapper.IntelFeatureType.LOCK), Library.SettingsWrapper.GetIntelFeatureProperty(Library.SettingsWrapper.IntelFeatureProperty.LockAfterDimInterval), preDimIntervalMs, Library.SettingsWrapper.GetIntelSettingAccessType(Library.SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                if (task.Status == TaskStatus.Faulted || task.Status == TaskStatus.Canceled)
                {
                    // Error details come from the listener's ErrorType and ErrorDescription, and
                    // FailCodeProvider maps the type to the returned fail code.
                    return SettingsChangeResult.Fail(FailCodeProvider.Map(_FeatureListener.ErrorType), new DisplayableValue<string>(string.Format("Failed to set the value for Walk Away Lock Timer. {0} {1}", _FeatureListener.ErrorType, _FeatureListener.ErrorDescription)));
                }
                // The three writes run one after another; a failure in a later write returns
                // without undoing the earlier ones.
                if (!WaitQuietly(task))
                {
                    return SettingsChangeResult.Fail(FailCodeProvider.Map(_FeatureListener.ErrorType), new DisplayableValue<string>(string.Format("Failed to set the value for Walk Away Lock Timer. {0} {1}", _FeatureListener.ErrorType, _FeatureListener.ErrorDescription)));
                }
                // Written value is timer minus 5000 minus the first interval. For 60 s: 60000 -
                // (5000 + 25000) = 30000; for 30 s: 30000 - 15000 = 15000; for 120 s: 120000 -
                // 60000 = 60000.
                task = _ClientCallBackLinkManager.SetOptionByFeature(Library.SettingsWrapper.GetIntelFeatureType(Library.SettingsWrapper.IntelFeatureType.LOCK), Library.SettingsWrapper.GetIntelFeatureProperty(Library.SettingsWrapper.IntelFeatureProperty.PreDimInterval), Convert.ToInt32(lockTimerMs) - (5000 + preDimIntervalMs), Library.SettingsWrapper.GetIntelSettingAccessType(Library.SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                if (task.Status == TaskStatus.Faulted || task.Status == TaskStatus.Canceled)
                {
                    return SettingsChangeResult.Fail(FailCodeProvider.Map(_FeatureListener.ErrorType), new DisplayableValue<string>(string.Format("Failed to set the value for Walk Away Lock Timer. {0} {1}", _FeatureListener.ErrorType, _FeatureListener.ErrorDescription)));
                }
                if (!WaitQuietly(task))
                {
                    return SettingsChangeResult.Fail(FailCodeProvider.Map(_FeatureListener.ErrorType), new DisplayableValue<string>(string.Format("Failed to set the value for Walk Away Lock Timer. {0} {1}", _FeatureListener.ErrorType, _FeatureListener.ErrorDescription)));
                }
                // The not-present dim target is always written as 0, whatever timer is requested.
                task = _ClientCallBackLinkManager.SetOptionByFeature(Library.SettingsWrapper.GetIntelFeatureType(Library.SettingsWrapper.IntelFeatureType.LOCK), Library.SettingsWrapper.GetIntelFeatureProperty(Library.SettingsWrapper.IntelFeatureProperty.NotPresentDimTarget), notPresentDimTarget, Library.SettingsWrapper.GetIntelSettingAccessType(Library.SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                if (task.Status == TaskStatus.Faulted || task.Status == TaskStatus.Canceled)
                {
                    return SettingsChangeResult.Fail(FailCodeProvider.Map(_FeatureListener.ErrorType), new DisplayableValue<string>(string.Format("Failed to set the value for Walk Away Lock Timer. {0} {1}", _FeatureListener.ErrorType, _FeatureListener.ErrorDescription)));
                }
                if (!WaitQuietly(task))
                {
                    return SettingsChangeResult.Fail(FailCodeProvider.Map(_FeatureListener.ErrorType), new DisplayableValue<string>(string.Format("Failed to set the value for Walk Away Lock Timer. {0} {1}", _FeatureListener.ErrorType, _FeatureListener.ErrorDescription)));
                }
            }
            // Success covers both the unchanged case and the case where all three writes ran to
            // completion.
            return SettingsChangeResult.Success();
        }

        /// <summary>
        /// Gets the Lock Timer from Human Presence's API.
        /// </summary>
        /// <returns>type int</returns>
        public int GetLockTimer()
        {
            // Resets the listener and fetches the same lock snapshot that GetIsEnabled reads.
            _FeatureListener.Reset();
            var x = _FeatureEvents.GetOptions(_ClientCallBackLinkManager, Library.SettingsWrapper.GetIntelFeatureType(Library.SettingsWrapper.IntelFeatureType.LOCK));
            if (x is HumanPresenceServiceClient.LockFeatures || x is ContextSensingClient.LockFeatures)
            {
                // Rebuilds the timer as LockAfterDimInterval + PreDimInterval + 5000 ms, then
                // converts to whole seconds. For the 60 s settings: 25000 + 30000 + 5000 = 60000
                // ms, which gives 60. Convert.ToInt32 rounds fractional seconds to the nearest
                // integer, with ties going to the even value.
                int timerInSec = Convert.ToInt32(TimeSpan.FromMilliseconds(Convert.ToDouble((int)(x.LockAfterDimInterval + Convert.ToInt32(x.PreDimInterval) + 5000))).TotalSeconds);
                _Logger.Info($"{PluginFramework.Plugin<ProximitySensor>.Instance.PluginName} - Return Value of Lock Timer in Seconds: {timerInSec}");
                return timerInSec;
            }
            // When the snapshot is not a lock-feature type, 60 seconds is reported.
            return 60;
        }

        /// <summary>
        /// Enables/Disables proximity sensor when an external monitor is connected.
        /// </summary>
        /// <param name="value">type bool</param>
        /// <returns> Success/Failure </returns>
        public Result SetIsExternalMonitorEnabled(bool value)
        {
            // This cast is outside any try block, so a state value that is not a boxed bool throws
            // to the caller.
            if (!(bool)Settings.Settings.State.Value)
            {
                return SettingsChangeResult.Fail(FailCode.ProximitySensorStateFalseNotification);
            }
            else
            {
                // The getter ANDs the lock and wake flags, so a state where only one is on reads
                // as false; a request for false then returns success without writes, while a
                // request for true writes both.
                if (GetIsExternalMonitorEnabled() != value)
                {
                    if (!value)
                    {
                        // Disabling first logs and sends a performance-feed activity; this happens
                        // before the writes and is not undone if they fail.
                        _Logger.Info($"{PluginFramework.Plugin<ProximitySensor>.Instance.PluginName} - Sending Performance feed about Sensor disabled temporarily while connected to external monitor.");
                        _Logger.ActivityNormal(PerformanceFeedStatus.OFF, "PerfFeed_Feature_Title_ProximitySensor", "PROXIMITY SENSOR", "PerfFeed_ProximitySensor_Disabled", "Sensor disabled temporarily while connected to external monitor", null, null, null);
                    }
                    else
                    {
                        // Enabling resets the persisted external-monitor notification counter
                        // before the writes, also regardless of their outcome.
                        PersistentSettings.ExtMonitorConnectedCounter = 0;
                        _Logger.Info($"{PluginFramework.Plugin<ProximitySensor>.Instance.PluginName} - Proximity Sensor: External monitor notification counter reset to 0");
                    }
                    // First write: the external-monitor flag for the lock feature.
                    Task task = _ClientCallBackLinkManager?.SetOptionByFeature(Library.SettingsWrapper.GetIntelFeatureType(Library.SettingsWrapper.IntelFeatureType.LOCK), Library.SettingsWrapper.GetIntelFeatureProperty(Library.SettingsWrapper.IntelFeatureProperty.EnableWithExtMonitor), value, Library.SettingsWrapper.GetIntelSettingAccessType(Library.SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    if (task.Status == TaskStatus.Faulted || task.Status == TaskStatus.Canceled)
                    {
                        return SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for Enable Lock with External Monitor."));
                    }
                    // The result of WaitQuietly is ignored here because the task's status is
                    // checked directly below.
                    WaitQuietly(task);
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        _Logger.Info($"{PluginFramework.Plugin<ProximitySensor>.Instance.PluginName} - Value change for lock with external monitor succeeded.");
                    }
                    else
                    {
                        _Logger.Info($"{PluginFramework.Plugin<ProximitySensor>.Instance.PluginName} - Value change for lock with external monitor failed.");
                        return SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for Enable Lock with External Monitor."));
                    }
                    // Second write: the same property for the wake feature, made only after the
                    // lock write succeeded; if this one fails, the lock flag stays changed.
                    Task taskWake = _ClientCallBackLinkManager?.SetOptionByFeature(Library.SettingsWrapper.GetIntelFeatureType(Library.SettingsWrapper.IntelFeatureType.WAKE), Library.SettingsWrapper.GetIntelFeatureProperty(Library.SettingsWrapper.IntelFeatureProperty.EnableWithExtMonitor), value, Library.SettingsWrapper.GetIntelSettingAccessType(Library.SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                    if (taskWake.Status == TaskStatus.Faulted || taskWake.Status == TaskStatus.Canceled)
                    {
                        return SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for Enable Wake with External Monitor."));
                    }
                    WaitQuietly(taskWake);
                    if (taskWake.Status == TaskStatus.RanToCompletion)
                    {
                        _Logger.Info($"{PluginFramework.Plugin<ProximitySensor>.Instance.PluginName} - Value change for wake with external monitor succeeded.");
                    }
                    else
                    {
                        _Logger.Info($"{PluginFramework.Plugin<ProximitySensor>.Instance.PluginName} - Value change for wake with external monitor failed.");
                        return SettingsChangeResult.Fail(FailCode.ProximitySensorOperationFailed, new DisplayableValue<string>("Failed to set the value for Enable Wake with External Monitor."));
                    }
                    return SettingsChangeResult.Success();
                }
                else
                {
                    return SettingsChangeResult.Success();
                }
            }
        }

        /// <summary>
        /// Gets the current state of proximity sensor with external monitor.
        /// </summary>
        /// <returns>type bool</returns>
        public bool GetIsExternalMonitorEnabled()
        {
            _FeatureListener.Reset();
            // Reads the lock snapshot first; a result that is not a lock-feature type returns
            // false without fetching the wake snapshot.
            var x = _FeatureEvents.GetOptions(_ClientCallBackLinkManager, Library.SettingsWrapper.GetIntelFeatureType(Library.SettingsWrapper.IntelFeatureType.LOCK));
            if (x is HumanPresenceServiceClient.LockFeatures || x is ContextSensingClient.LockFeatures)
            {
                _Logger.Info($"{PluginFramework.Plugin<ProximitySensor>.Instance.PluginName} - EnableLockWithExternalMonitor: {x.EnableLockWithExternalMonitor}");
            }
            else
            {
                return false;
            }
            // Fetches the wake snapshot with the same link manager; the combined result is true
            // only when both the lock and the wake flag are on, and false for any other wake
            // result.
            var y = _FeatureEvents.GetOptions(_ClientCallBackLinkManager, Library.SettingsWrapper.GetIntelFeatureType(Library.SettingsWrapper.IntelFeatureType.WAKE));
            if (y is HumanPresenceServiceClient.WakeFeatures || y is ContextSensingClient.WakeFeatures)
            {
                _Logger.Info($"{PluginFramework.Plugin<ProximitySensor>.Instance.PluginName} - EnableWakeWithExternalMonitor: {y.EnableWakeWithExternalMonitor}");
                return x.EnableLockWithExternalMonitor && y.EnableWakeWithExternalMonitor;
            }
            return false;
        }

    }
}
