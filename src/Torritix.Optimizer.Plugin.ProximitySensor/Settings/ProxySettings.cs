/*
 * Builds the list of proximity-sensor settings that the plugin exposes, where each item pairs a
 * setting name with a setter delegate, a getter delegate and metadata giving a description and
 * suggested values. Every setter converts the incoming value, hands it to the matching section of
 * the human presence client held by ProximitySensorConfiguration, logs a warning on a FailResult,
 * and returns the result unchanged. Getters read straight from the same client. The camera-based
 * detection item is added only when the detected sensor type includes CvF.
 */
using RalveZa.Contract;
using RalveZa.Plugin.ProximitySensor.Container;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RalveZa.Plugin.ProximitySensor.Constants;
using Torritix.Obviria.Logger;

namespace RalveZa.Plugin.ProximitySensor.Settings
{
    [ExcludeFromCodeCoverage]
    internal class ProxySettings
    {
        /// <summary>
        /// One static logger is shared by every setter delegate and by the build step, so its
        /// warnings come from whichever delegate is invoked later, not only while the list is being
        /// built.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ProxySettings));

        /// <summary>
        /// Each call builds a fresh array and runs sensor detection again, so two calls can return
        /// different item counts if detection changes between them.
        /// </summary>
        public static ProxySettingsItem[] CreateProxySettings()
        {
            return CreateProxySettingsItem();
        }

        private static ProxySettingsItem[] CreateProxySettingsItem()
        {
            // The order items are added here is the order of the returned array: five fixed items
            // first, then the optional camera item last.
            List<ProxySettingsItem> proxySettingsItemList = new List<ProxySettingsItem>();

            proxySettingsItemList.Add(
                new ProxySettingsItem(
                    new RalveZa.Contract.Settings.SettingsName("WalkAwayLock"),
                    value =>
                    {
                        // Convert.ToBoolean on a string accepts "True" or "False" in any case,
                        // turns null into false, and throws FormatException for anything else;
                        // that exception is not caught inside the delegate.
                        var setResult =
                            ProximitySensorConfiguration.HumanPresenceClient.LockSettings.SetIsEnabled(
                                Convert.ToBoolean(value));
                        // A failure is only logged, not thrown, so callers must inspect the
                        // returned result to know the change did not apply.
                        if (setResult is FailResult)
                        {
                            _Logger.Warn(
                                $"{Plugin<ProximitySensor>.Instance.PluginName} - Settings failed to change with {((FailResult)setResult).Reason}");
                        }

                        return setResult;
                    },
                    () => ProximitySensorConfiguration.HumanPresenceClient.LockSettings.GetIsEnabled(),
                    new SettingsMetadata("Have PC lock and turn off display as you walk away",
                        new string[] { "True", "False" },
                        false, false, false)));

            proxySettingsItemList.Add(
                new ProxySettingsItem(
                    new RalveZa.Contract.Settings.SettingsName("WalkAwayLockTimer"),
                    value =>
                    {
                        // Convert.ToInt32 turns "60" into 60 and null into 0, and throws for
                        // non-numeric text. The values 30, 60 and 120 appear only in the metadata;
                        // nothing here checks them, so any integer reaches SetLockTimer.
                        var setResult =
                            ProximitySensorConfiguration.HumanPresenceClient.LockSettings.SetLockTimer(
                                Convert.ToInt32(value));
                        if (setResult is FailResult)
                        {
                            _Logger.Warn(
                                $"{Plugin<ProximitySensor>.Instance.PluginName} - Settings failed to change with {((FailResult)setResult).Reason}");
                        }

                        return setResult;
                    },
                    () => ProximitySensorConfiguration.HumanPresenceClient.LockSettings.GetLockTimer(),
                    new SettingsMetadata("Set Lock Timer",
                        new string[] { "30", "60", "120" },
                        false, false, false)));

            proxySettingsItemList.Add(
                new ProxySettingsItem(
                    new RalveZa.Contract.Settings.SettingsName("EnableWithExternalMonitor"),
                    value =>
                    {
                        var setResult =
                            ProximitySensorConfiguration.HumanPresenceClient.LockSettings.SetIsExternalMonitorEnabled(
                                Convert.ToBoolean(value));
                        if (setResult is FailResult)
                        {
                            _Logger.Warn(
                                $"{Plugin<ProximitySensor>.Instance.PluginName} - Settings failed to change with {((FailResult)setResult).Reason}");
                        }
                        else
                        {
                            // The toast cleanup runs only after a successful change to false;
                            // enabling the setting, or a failed change, leaves any existing toast
                            // in place.
                            if(!Convert.ToBoolean(value))
                            {
                                // The toast service is fetched from the plugin's command router on
                                // each call, not cached, and is looked up by the friendly name
                                // "ProximityExternalMonitorSetting".
                                Plugin<ProximitySensor>.Instance.CommandRouter.Get<RalveZa.Contract.Toast.IToast>().RemoveToastFromActionCenterByFriendlyName("ProximityExternalMonitorSetting");
                            }
                        }

                        return setResult;
                    },
                    () => ProximitySensorConfiguration.HumanPresenceClient.LockSettings.GetIsExternalMonitorEnabled(),
                    new SettingsMetadata("Enable Lock and Wake With External Monitor",
                        new string[] { "True", "False" },
                        false, false, false)));

            proxySettingsItemList.Add(
                new ProxySettingsItem(
                    new RalveZa.Contract.Settings.SettingsName("WakeOnApproach"),
                    value =>
                    {
                        var setResult =
                            ProximitySensorConfiguration.HumanPresenceClient.WakeSettings.SetIsEnabled(
                                Convert.ToBoolean(value));
                        if (setResult is FailResult)
                        {
                            _Logger.Warn(
                                $"{Plugin<ProximitySensor>.Instance.PluginName} - Settings failed to change with {((FailResult)setResult).Reason}");
                        }

                        return setResult;
                    },
                    () => ProximitySensorConfiguration.HumanPresenceClient.WakeSettings.GetIsEnabled(),
                    new SettingsMetadata("Have PC Awake as you approach",
                        new string[] { "True", "False" },
                        false, false, false)));

            proxySettingsItemList.Add(
                new ProxySettingsItem(
                    new RalveZa.Contract.Settings.SettingsName("KeepAlive"),
                    value =>
                    {
                        var setResult =
                            ProximitySensorConfiguration.HumanPresenceClient.KeepAliveSettings.SetIsEnabled(
                                Convert.ToBoolean(value));
                        if (setResult is FailResult)
                        {
                            _Logger.Warn(
                                $"{Plugin<ProximitySensor>.Instance.PluginName} - Settings failed to change with {((FailResult)setResult).Reason}");
                        }

                        return setResult;
                    },
                    () => ProximitySensorConfiguration.HumanPresenceClient.KeepAliveSettings.GetIsEnabled(),
                    new SettingsMetadata("No Lock On Presence",
                        new string[] { "True", "False" },
                        false, false, false)));

            // Detection runs while the list is built, so whether the camera setting is offered is
            // fixed for the lifetime of the returned array.
            Constants.SensorType sensorType = Plugin<ProximitySensor>.Instance.DetectSensor();
            _Logger.Debug($"Proxy Settings - SensorType: {sensorType}");
            // Both CvF and ToFandCvF count as having a camera; every other sensor type yields only
            // the five fixed items.
            if (sensorType == Constants.SensorType.CvF || sensorType == Constants.SensorType.ToFandCvF)
            {
                proxySettingsItemList.Add(
                    new ProxySettingsItem(
                        new RalveZa.Contract.Settings.SettingsName("CameraBasedDetection"),
                        value =>
                        {
                            // Every invocation of this setter blocks the calling thread for 500 ms
                            // before the privacy change is sent, including calls whose value
                            // matches the current state.
                            System.Threading.Thread.Sleep(500);
                            var setResult =
                                ProximitySensorConfiguration.HumanPresenceClient.ApplicationSettings.SetPrivacyEnabled(
                                    Convert.ToBoolean(value));
                            if (setResult is FailResult)
                            {
                                _Logger.Warn(
                                    $"{Plugin<ProximitySensor>.Instance.PluginName} - Settings failed to change with {((FailResult)setResult).Reason}");
                            }

                            return setResult;
                        },
                        () => ProximitySensorConfiguration.HumanPresenceClient.ApplicationSettings.GetPrivacyEnabled(),
                        new SettingsMetadata("Camera Based Detection",
                            new string[] { "True", "False" },
                            false, false, false)));
            }

            // The logged count is 6 when the camera item was added and 5 otherwise.
            _Logger.Info($"List of Items count: {proxySettingsItemList.Count}");

            // ToArray copies the list, so callers get their own array; the delegates inside still
            // act on the shared human presence client.
            return proxySettingsItemList.ToArray();
        }
    }
}
