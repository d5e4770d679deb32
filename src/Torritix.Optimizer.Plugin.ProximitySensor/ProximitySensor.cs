/*
 * Activates the proximity-sensor plugin by choosing which Windows service it depends on and
 * checking for a driver when required. It then moves that service to manual start, and either
 * stops it or makes sure it is running, depending on the persisted State setting. When the service
 * runs, it syncs human-presence options and default settings and marks the plugin Busy. Every
 * failure along the way records a SoftDependencyFailure code naming the service and returns early.
 * The settings event handlers are subscribed early and dropped again whenever the service turns
 * out to be missing or not running.
 */
using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract.Common;
using RalveZa.Plugin.ProximitySensor.Extensions;
using RalveZa.Plugin.ProximitySensor.Library;
using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using RalveZa.Plugin.ProximitySensor.Container;

using System.Management;
using System.Threading.Tasks;
using Helper = RalveZa.Plugin.ProximitySensor.Extensions.PnPEntityExtensions;
using Torritix.Obviria.Logger;
using RalveZa.Contract.ClientAnnunciator;
using RalveZa.Plugin.ProximitySensor.Constants;

namespace RalveZa.Plugin.ProximitySensor
{
    /// <summary>
    /// ProximitySensor Plugin for the Torritix Optimizer.
    /// </summary>
    public sealed partial class ProximitySensor : Plugin<ProximitySensor>, RalveZa.Contract.ProximitySensor.IProximitySensor, RalveZa.Contract.IContract
    {
        #region Overrides

        /// <summary>
        /// Called when the plugin is activated
        /// </summary>
        protected override void OnActivate()
        {
            // ICSS is the default dependency; only the ToF-on-CMLU/CMLH case below switches it,
            // and every later failure code and log line picks its ICSS or IUAS variant from this
            // field.
            Service = ServiceType.ICSS;
            clientAnnunciator = CommandRouter.Get<IClientAnnunciator>();
            if (SensorType == SensorType.ToF)
            {
                if ((Platform == Platform.CMLU) || (Platform == Platform.CMLH))
                {
                    // Forcing IsICSSLibrary off here has two effects. It skips the DTT driver
                    // check just below, and it later allows the branch that copies user settings
                    // into the global settings. For example, a ToF sensor on CMLH ends with
                    // Service = IUAS and no driver check.
                    Settings.PersistentSettings.IsICSSLibrary = false;
                    Service = ServiceType.IUAS;
                }
            }
            if ((bool)Settings.PersistentSettings.IsICSSLibrary)
            {
                // With no DTT driver, the plugin stops before configuration or event subscription,
                // so none of the later service handling runs.
                if (!Helper.IsDTTDriverInstalled())
                {
                    PluginStateInfo = PluginStateInfo.SoftDependencyFailure(DependencyFailCode.ProximitySensorDTTDriverUnavailable);
                    _Logger.Info(string.Format("{0} - DTT Driver is unavailable. Plugin state is updated to {1}.", PluginName, PluginStateInfo.State));
                    return;
                }
            }
            // Configure must run before any use of WindowsServiceManager or HumanPresenceClient
            // below, since both are read from ProximitySensorConfiguration.
            ProximitySensorConfiguration.Configure();
            
            // Removing the handlers before adding them keeps one subscription each, even when
            // OnActivate runs more than once on the same instance.
            PluginSettings.ValueChanging -= PluginSettings_ValueChanging;
            PluginSettings.ValueChanged -= PluginSettings_ValueChanged;
            PluginSettings.ValueChanging += PluginSettings_ValueChanging;
            PluginSettings.ValueChanged += PluginSettings_ValueChanged;
            // Every branch below acts on the service chosen above; if it is absent, only the
            // unavailable-failure branch at the end runs.
            if (ProximitySensorConfiguration.WindowsServiceManager.IsServiceAvailable())
            {
                // The mode is read before any change, so the later log line reports the mode as it
                // was before the switch to Manual.
                ServiceStartMode serviceType = ProximitySensorConfiguration.WindowsServiceManager.GetServiceStartMode();
                // Any start mode other than Manual, including Disabled, is asked to change to
                // Manual. The result is only logged and never stops activation.
                if (serviceType != ServiceStartMode.Manual)
                {
                    if (ProximitySensorConfiguration.WindowsServiceManager.SetServiceStartMode(ServiceStartMode.Manual))
                        _Logger.Info(PluginName + " - Changing Intel Service startup from automatic to manual is successful.");
                    else
                        _Logger.Info(PluginName + " - Failure occurred while changing Intel Service startup from automatic to manual.");
                }
                _Logger.Info(string.Format("{0} - {1} start up type is {2}.", PluginName, Service.GetEnumDescription(), serviceType));
                _Logger.Debug(string.Format("{0} - State value: {1}.", PluginName, Settings.Settings.State.Value));
                // A false State means the feature is off, so the service is stopped and the method
                // returns without reaching the sensor, monitor or snooze-timer steps further down.
                if (!Settings.Settings.State.Value)
                {
                    // A service that is already Stopped skips the stop attempt and goes straight
                    // to resetting the snooze timer.
                    if (ProximitySensorConfiguration.WindowsServiceManager.GetCurrentServiceStatus() != ServiceControllerStatus.Stopped)
                    {
                        _Logger.Debug(PluginName + " - Attempting to stop the service.");
                        try
                        {
                            // StopService runs on a separate task, and the plugin then waits a
                            // fixed time instead of waiting on the task. An exception thrown
                            // inside StopService shows up as a Faulted status, not in the catch
                            // blocks below.
                            var obj = Task.Factory.StartNew(() => ProximitySensorConfiguration.WindowsServiceManager.StopService());
                            Task.Delay(TimeSpan.FromSeconds(5)).Wait();
                            // Success needs the task to have finished within the 5 seconds and
                            // without fault or cancellation. A stop that takes 6 seconds goes to
                            // the failure branch even though the task keeps running.
                            if (obj.IsCompleted && obj.Status == TaskStatus.RanToCompletion)
                            {
                                // Finishing the call is not enough; the service must also report
                                // not running, or the plugin records a stop failure.
                                bool status = ProximitySensorConfiguration.WindowsServiceManager.IsServiceRunning();
                                if (!status)
                                {
                                    _Logger.Debug(PluginName + " - " + Service.GetEnumDescription() + " is stopped.");
                                }
                                else
                                {
                                    _Logger.Debug(PluginName + " - " + Service.GetEnumDescription() + " is not stopped.");
                                    PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSStopFailed : DependencyFailCode.ProximitySensorIUASStopFailed);
                                    return;
                                }
                            }
                            else
                            {
                                _Logger.Debug(PluginName + " - Task status faulted or cancelled when attempting to stop " + Service.GetEnumDescription());
                                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSStopFailed : DependencyFailCode.ProximitySensorIUASStopFailed);
                                return;
                            }
                        }
                        catch (System.ServiceProcess.TimeoutException tex)
                        {
                            // This handler and the general one below catch only what the
                            // synchronous calls in the try block throw, and both record the same
                            // stop-failure code.
                            _Logger.Error(PluginName + " - Timeout exception occurred while attempting to perform this operation. Please restart DO service", tex);
                            PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSStopFailed : DependencyFailCode.ProximitySensorIUASStopFailed);
                            return;
                        }
                        catch (Exception gex)
                        {
                            _Logger.Error(PluginName + " - Some error occurred when stopping the " + Service.GetEnumDescription() + ".", gex);
                            PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSStopFailed : DependencyFailCode.ProximitySensorIUASStopFailed);
                            return;
                        }

                    }
                    // The snooze timer is cleared whenever the feature is off and no stop failure
                    // occurred, including when the service was already stopped.
                    Settings.Settings.SnoozeTimer.SetValue(0);
                    return;
                }
                else
                {
                    // A disabled service is re-enabled first, because Windows refuses to start a
                    // service whose start mode is Disabled.
                    if (ProximitySensorConfiguration.WindowsServiceManager.IsServiceDisabled())
                    {
                        ProximitySensorConfiguration.WindowsServiceManager.EnableService();
                        try
                        {
                            var obj = Task.Factory.StartNew(() => ProximitySensorConfiguration.WindowsServiceManager.StartService());
                            // Starting gets a 10-second window instead of the 5 used for stopping.
                            // The same rule applies: the task must have run to completion by then
                            // and the service must report running.
                            Task.Delay(TimeSpan.FromSeconds(10)).Wait();
                            if (obj.IsCompleted && obj.Status == TaskStatus.RanToCompletion)
                            {
                                bool status = ProximitySensorConfiguration.WindowsServiceManager.IsServiceRunning();
                                if (status)
                                {
                                    _Logger.Debug(PluginName + " - " + Service.GetEnumDescription() + " is started.");
                                }
                                else
                                {
                                    _Logger.Debug(PluginName + " - " + Service.GetEnumDescription() + " is not started.");
                                    PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSStartFailed : DependencyFailCode.ProximitySensorIUASStartFailed);
                                    return;
                                }
                            }
                            else
                            {
                                _Logger.Debug(PluginName + " - Task status faulted or cancelled when attempting to start " + Service.GetEnumDescription());
                                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSStartFailed : DependencyFailCode.ProximitySensorIUASStartFailed);
                                return;
                            }

                        }
                        catch (System.ServiceProcess.TimeoutException tex)
                        {
                            _Logger.Error(PluginName + " - Timeout exception occurred while attempting to perform this operation. Please restart DO service.", tex);
                            PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSStartFailed : DependencyFailCode.ProximitySensorIUASStartFailed);
                            return;
                        }
                        catch (Exception gex)
                        {
                            _Logger.Error(PluginName + " - Some error occurred when starting the " + Service.GetEnumDescription() + ".", gex);
                            PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSStartFailed : DependencyFailCode.ProximitySensorIUASStartFailed);
                            return;
                        }

                    }
                    else
                    {
                        // A service that is enabled and not Stopped, for example already Running
                        // or in a pending state, is left alone here. The running check below then
                        // decides the outcome.
                        if (ProximitySensorConfiguration.WindowsServiceManager.GetCurrentServiceStatus() == ServiceControllerStatus.Stopped)
                        {
                            try
                            {
                                var obj = Task.Factory.StartNew(() => ProximitySensorConfiguration.WindowsServiceManager.StartService());
                                Task.Delay(TimeSpan.FromSeconds(10)).Wait();
                                if (obj.IsCompleted && obj.Status == TaskStatus.RanToCompletion)
                                {
                                    bool status = ProximitySensorConfiguration.WindowsServiceManager.IsServiceRunning();
                                    if (status)
                                    {
                                        _Logger.Debug(PluginName + " - " + Service.GetEnumDescription() + " is started.");
                                    }
                                    else
                                    {
                                        _Logger.Debug(PluginName + " - " + Service.GetEnumDescription() + " is not started.");
                                        PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSStartFailed : DependencyFailCode.ProximitySensorIUASStartFailed);
                                        return;
                                    }
                                }
                                else
                                {
                                    _Logger.Debug(PluginName + " - Task status faulted or cancelled when attempting to stop " + Service.GetEnumDescription());
                                    PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSStartFailed : DependencyFailCode.ProximitySensorIUASStartFailed);
                                    return;
                                }

                            }
                            catch (System.ServiceProcess.TimeoutException tex)
                            {
                                _Logger.Error(PluginName + " - Timeout exception occurred while attempting to perform this operation. Please restart DO service.", tex);
                                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSStartFailed : DependencyFailCode.ProximitySensorIUASStartFailed);
                                return;
                            }
                            catch (Exception gex)
                            {
                                _Logger.Error(PluginName + " - Some error occurred when starting the " + Service.GetEnumDescription() + ".", gex);
                                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSStartFailed : DependencyFailCode.ProximitySensorIUASStartFailed);
                                return;
                            }

                        }
                    }
                    // This check covers all three start paths, so a service that never reached
                    // Running ends in the not-running failure.
                    if (ProximitySensorConfiguration.WindowsServiceManager.IsServiceRunning())
                    {
                        // This repeats the unsubscribe-then-subscribe pair, so the handlers stay
                        // attached once each after the start attempts.
                        PluginSettings.ValueChanging -= PluginSettings_ValueChanging;
                        PluginSettings.ValueChanged -= PluginSettings_ValueChanged;
                        PluginSettings.ValueChanging += PluginSettings_ValueChanging;
                        PluginSettings.ValueChanged += PluginSettings_ValueChanged;
                        // Only CvF and ToFandCvF sensors count as CVF platforms; a plain ToF
                        // sensor sets the flag to false.
                        if (SensorType == SensorType.CvF || SensorType == SensorType.ToFandCvF)
                        {
                            Settings.PersistentSettings.IsCVFPlatform = true;
                        }
                        else
                        {
                            Settings.PersistentSettings.IsCVFPlatform = false;
                        }
                        // This one-time step runs only on an existing install that has not yet had
                        // PrivacyEnabled set. A first launch sets IsPrivacyEnabledUpdated to true
                        // further down, so this block never runs for it. On a non-CVF platform the
                        // flag is still set to true without any call.
                        if ((!(bool)Settings.PersistentSettings.IsPrivacyEnabledUpdated) && (!(bool)Settings.PersistentSettings.IsFirstLaunch))
                        {
                            if (Settings.PersistentSettings.IsCVFPlatform)
                            {
                                Task task = RalveZa.Plugin.ProximitySensor.Container.ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.PrivacyEnabled), true, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                                // The AggregateException is swallowed so that the result is judged
                                // only from task.Status, which is logged as Faulted or Canceled
                                // when the call fails.
                                try { task.Wait(); } catch (AggregateException) { }
                                if (task.Status == TaskStatus.RanToCompletion)
                                {
                                    _Logger.Info("PrivacyEnabled value is set to True after upgrading to DO 2.0 ");
                                }
                                else
                                {
                                    _Logger.Info("PrivacyEnabled value not changed as part of upgrading to DO 2.0 task ran with error :" + task.Status);
                                }
                                
                            }
                            Settings.PersistentSettings.IsPrivacyEnabledUpdated = true;
                        }
                        if (Settings.PersistentSettings.IsFirstLaunch)
                        {
                            // On first launch the default user settings are always applied, and
                            // both one-time flags are persisted so that later activations take the
                            // else path.
                            AssignDefaultUserSettings();
                            Settings.PersistentSettings.IsFirstLaunch = false;
                            Settings.PersistentSettings.IsPrivacyEnabledUpdated = true;
                            _Logger.Debug("Setting state value if the Sensor Type is CVF.");
                        }
                        else
                        {
                            // The returned value is not used here; the call only requests the WAKE
                            // feature options.
                            RalveZa.Plugin.ProximitySensor.Container.ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.GetOptions(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE));
                        }
                        // Both application settings scopes are compared against this name,
                        // case-insensitively through ToUpper, to tell whether this program has
                        // already written them.
                        string appname = "TorritixInc.RalveZa";
                        bool apply = false;
                        // The GLOBAL and LOCAL application options are read through dynamic
                        // binding, and .Result blocks until each request finishes.
                        dynamic globalApp = RalveZa.Plugin.ProximitySensor.Container.ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.GetOptionsByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION), SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL));
                        dynamic globalAppResult = globalApp.Result;
                        dynamic userApp = RalveZa.Plugin.ProximitySensor.Container.ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.GetOptionsByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION), SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.LOCAL));
                        dynamic userappResult = userApp.Result;
                        var globalAppName = globalAppResult.AppName.ToUpper();
                        var userAppName = userappResult.AppName.ToUpper();
                        // Defaults are re-applied only when neither scope carries this program's
                        // name. For example, if global holds another name and user holds this one,
                        // apply stays false.
                        if (globalAppName != appname.ToUpper() && userAppName != appname.ToUpper())
                        {
                            apply = true;
                        }
                        if (apply)
                        {
                            _Logger.Info(PluginName + " - Applying Torritix default settings as both Global and User settings are having INTEL Defaults");
                            AssignDefaultUserSettings();
                        }
                        // This step is reachable only when IsICSSLibrary is off, such as the
                        // ToF-on-CMLU/CMLH case set at the start of activation.
                        if (!Settings.PersistentSettings.IsICSSLibrary)
                        {
                            // This is the mirror of the apply case: the user scope already holds
                            // this program's settings but the global scope does not, so the global
                            // scope is rebuilt from the user data.
                            if (globalAppName != appname.ToUpper() && userAppName == appname.ToUpper())
                            {
                                _Logger.Info(PluginName + " - Applying user settings to Global file using User settings data");
                                UpdateGlobalSettingsForCML();
                            }            
                        }
                        // Busy is the successful end state of activation, reached only after the
                        // service is confirmed running and settings are synced.
                        base.PluginStateInfo = RalveZa.Contract.Common.PluginStateInfo.Busy;
                        _Logger.Info(string.Format("{0} - Plugin state is updated to {1}.", PluginName, PluginStateInfo.State));

                    }
                    else
                    {
                        // A service that exists but is not running gives a NotRunning failure
                        // code, unlike the Unavailable code used when the service is absent.
                        PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSNotRunning : DependencyFailCode.ProximitySensorIUASNotRunning);
                        _Logger.Info(string.Format("{0} - {1} is not running. Plugin state is updated to {2}.", PluginName, Service.GetEnumDescription(), PluginStateInfo.State));
                        // Dropping the handlers here means later settings changes are not handled
                        // while the service is down. Execution still continues to the sensor,
                        // monitor and snooze-timer steps below.
                        PluginSettings.ValueChanging -= PluginSettings_ValueChanging;
                        PluginSettings.ValueChanged -= PluginSettings_ValueChanged;
                    }
                }
                // These steps run only when State is true, because the State-false path returned
                // earlier. They run even after the not-running failure, which does not return.
                if (SensorType == SensorType.CvF || SensorType == SensorType.ToFandCvF)
                {
                    // The result is only logged; a failed CameraVisionSensing check does not
                    // change the plugin state.
                    if (ValidateCameraVisionSensing())
                    {
                        _Logger.Info("CameraVisionSensing setting in BIOSAttributes plugin is set successfully.");
                    }
                    else
                    {
                        _Logger.Error("Failed to set CameraVisionSensing setting in BIOSAttributes plugin.");
                    }
                }

                // With zero or one monitor reported, the toast named
                // ProximityExternalMonitorSetting is removed from the Action Center.
                if (Helper.GetWmiMonitorCount() < 2)
                {
                    CommandRouter.Get<RalveZa.Contract.Toast.IToast>().RemoveToastFromActionCenterByFriendlyName("ProximityExternalMonitorSetting");
                }

                // A leftover nonzero snooze timer means locking was paused. Locking is re-enabled
                // and the timer is reset to 0, the same value the State-false path writes.
                if (Settings.Settings.SnoozeTimer.Value != 0)
                {
                    RalveZa.Plugin.ProximitySensor.Container.ProximitySensorConfiguration.HumanPresenceClient.LockSettings.SetIsEnabled(true);
                    Settings.Settings.SnoozeTimer.SetValue(0);
                }

            }
            else
            {
                // The failure code again follows Service: ICSS maps to
                // ProximitySensorICSSUnavailable, and IUAS maps to ProximitySensorIUASUnavailable.
                PluginStateInfo = PluginStateInfo.SoftDependencyFailure(Service == ServiceType.ICSS ? DependencyFailCode.ProximitySensorICSSUnavailable : DependencyFailCode.ProximitySensorIUASUnavailable);
                _Logger.Info(string.Format("{0} - {1} is unavailable. Plugin state is updated to {2}.", PluginName, Service.GetEnumDescription(), PluginStateInfo.State));
                // The handlers subscribed after Configure are removed, so a missing service leaves
                // no settings handlers attached.
                PluginSettings.ValueChanging -= PluginSettings_ValueChanging;
                PluginSettings.ValueChanged -= PluginSettings_ValueChanged;
            }
        }
        #endregion
    }
}
