/*
 * Copies the human presence settings stored at LOCAL access level into the GLOBAL level for CML
 * platforms. It uses the shared static ProximitySensorConfiguration.HumanPresenceClient callback.
 * The method first requests the LOCAL options for four features: APPLICATION, WAKE, LOCK and
 * NOLOCKONPRESENCE. It then writes 23 individual properties back one at a time with GLOBAL access,
 * blocking on each write before starting the next. Any failure along the way is logged rather than
 * rethrown, so callers see no exception. Writes made before the failure stay in place.
 */
using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract.ProximitySensor;
using RalveZa.Plugin.ProximitySensor.Container;
using RalveZa.Plugin.ProximitySensor.Library;
using System;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Management;
using Microsoft.Win32;
using Serialize.Linq.Serializers;
using static RalveZa.Plugin.ProximitySensor.Library.SettingsWrapper;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Plugin.ProximitySensor
{
    /// <summary>
    /// Handles calls and events
    /// </summary>
    public sealed partial class ProximitySensor : Plugin<ProximitySensor>, IProximitySensor
    {
        /// <summary>
        /// Updates the global setting with the local values - specifically for CML platforms.
        /// </summary>
        private static void UpdateGlobalSettingsForCML()
        {
            // A single try block covers both the reads and the writes, so the first failure aborts
            // everything after it. A missing property on a dynamic result, a faulted task, an
            // unconfigured client or a failed cast all end the same way. Nothing is rolled back,
            // so GLOBAL can be left holding a mix of freshly copied and older values. For example,
            // if the LOCK write for DimmingInterval throws, the four APPLICATION values plus
            // NotPresentDimTarget and LockAfterDimInterval are already global, and all remaining
            // LOCK, WAKE and NOLOCKONPRESENCE values are not.
            try
            {
                // Each read passes the feature type and the access type through SettingsWrapper
                // converters rather than as raw enum values. The results are held as dynamic, so
                // property names used later, such as setting.AppName, are only checked at run
                // time. A misspelt or absent property therefore surfaces as a runtime binder
                // exception inside this try block, not as a compile error.
                dynamic settings = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.GetOptionsByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION), SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.LOCAL));
                // The WAKE options supply the values for the WAKE feature's FeatureEnabled,
                // WakeOnLowBattery, EnableWithExtMonitor, LowBatteryRemainingMinutesLimit,
                // ValidLidModeList and ValidHingeAngleRangeList writes. Note that the source names
                // on the read side differ from the property names written, for example WOAEnabled
                // is written to FeatureEnabled.
                dynamic settings_wake = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.GetOptionsByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE), SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.LOCAL));
                // The LOCK options feed nine GLOBAL writes, the largest group. They cover the dim
                // and lock intervals, lid mode and hinge angle lists, and the external monitor
                // flag. WALEnabled is written under the FeatureEnabled property and
                // EnableLockWithExternalMonitor under EnableWithExtMonitor.
                dynamic settings_lock = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.GetOptionsByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK), SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.LOCAL));
                // The NOLOCKONPRESENCE options feed four writes: NLoPEnabled as FeatureEnabled,
                // plus WaitInterval, LowBatteryRemainingMinutesLimit and EnableOnBattery. The same
                // property identifiers, such as WaitInterval, are reused across features. It is
                // the feature type argument that keeps the LOCK and NOLOCKONPRESENCE values apart.
                dynamic settings_nolock = ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.GetOptionsByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.NOLOCKONPRESENCE), SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.LOCAL));

                // All four requests are issued before any Result is read. Only the APPLICATION
                // result is used for the first four GLOBAL writes: AppName, MonitorApp,
                // LaunchOnUserLogIn and EnabledEvents. If a request failed, reading Result is
                // where that failure appears.
                dynamic setting = settings.Result;
                // The order of these Result reads does not affect which values are written. Each
                // write below names its own source object explicitly, so lock values only ever
                // come from setting_lock.
                dynamic setting_lock = settings_lock.Result;
                // The wake result is read before the first write begins. Later WAKE writes
                // therefore use values captured before any GLOBAL change was made in this method.
                dynamic setting_wake = settings_wake.Result;
                // Each following write casts the dynamic return of SetOptionByFeature to Task so
                // that Wait can be called. A return that is not a Task throws InvalidCastException
                // here. Wait blocks the calling thread, and a faulted write surfaces as an
                // exception that ends the sequence. The writes run in a fixed order: APPLICATION,
                // then LOCK, then WAKE, then NOLOCKONPRESENCE. That order determines which values
                // are already global if a later step fails.
                dynamic setting_nolock = settings_nolock.Result;

                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.AppName), setting.AppName, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.MonitorApp), setting.MonitorApp, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.LaunchOnUserLogIn), setting.LaunchOnUserLogIn, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.APPLICATION), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.EnabledEvents), setting.EnabledEvents, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.NotPresentDimTarget), setting_lock.NotPresentDimTarget, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.LockAfterDimInterval), setting_lock.LockAfterDimInterval, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.DimmingInterval), setting_lock.DimmingInterval, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.WaitInterval), setting_lock.WaitInterval, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.PreDimInterval), setting_lock.PreDimInterval, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.FeatureEnabled), setting_lock.WALEnabled, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.EnableWithExtMonitor), setting_lock.EnableLockWithExternalMonitor, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.ValidLidModeList), setting_lock.ValidLidModeList, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.LOCK), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.ValidHingeAngleRangeList), setting_lock.ValidHingeAngleRangeList, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.FeatureEnabled), setting_wake.WOAEnabled, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.WakeOnLowBattery), setting_wake.WakeOnLowBattery, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.EnableWithExtMonitor), setting_wake.EnableWakeWithExternalMonitor, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.LowBatteryRemainingMinutesLimit), setting_wake.LowBatteryRemainingMinutesLimit, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.ValidLidModeList), setting_wake.ValidLidModeList, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.WAKE), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.ValidHingeAngleRangeList), setting_wake.ValidHingeAngleRangeList, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.NOLOCKONPRESENCE), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.FeatureEnabled), setting_nolock.NLoPEnabled, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.NOLOCKONPRESENCE), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.WaitInterval), setting_nolock.WaitInterval, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.NOLOCKONPRESENCE), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.LowBatteryRemainingMinutesLimit), setting_nolock.LowBatteryRemainingMinutesLimit, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                ((Task)ProximitySensorConfiguration.HumanPresenceClient.ClientCallBack.SetOptionByFeature(SettingsWrapper.GetIntelFeatureType(SettingsWrapper.IntelFeatureType.NOLOCKONPRESENCE), SettingsWrapper.GetIntelFeatureProperty(SettingsWrapper.IntelFeatureProperty.EnableOnBattery), setting_nolock.EnableOnBattery, SettingsWrapper.GetIntelSettingAccessType(SettingsWrapper.IntelSettingsAccessType.GLOBAL))).Wait();
                // This line is reached only after all 23 GLOBAL writes have completed without
                // throwing. The success message therefore confirms the full copy, not a partial
                // one.
                _Logger.Info("Successfully updated the global settings for CML platform.");
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. The method returns normally whether or
                // not the copy succeeded, so callers cannot tell from the call itself that GLOBAL
                // may be partly updated. The logged exception is the only record of which step
                // failed.
                _Logger.Error("Exception occurred while updating the global settings for CML platform.", ex);
            }
        }
    }
}
