/*
 * Translates the plugin's own feature, settings-access and feature-property enums into matching
 * enum values of one of two client libraries, ContextSensingClient or HumanPresenceServiceClient.
 * Each case reads PersistentSettings.IsICSSLibrary when it runs. It returns a ContextSensingClient
 * value when the flag is true and a boxed HumanPresenceServiceClient value otherwise, typed as
 * dynamic so one call site can feed either library. A value the chosen library has no counterpart
 * for throws NotImplementedException carrying the plugin name, except
 * LowBatteryRemainingPercentageLimit, which yields null. The three nested enums are the inputs,
 * and each must stay in step with its switch.
 */
using Torritix.Enterprise.Client.Framework;
using RalveZa.Plugin.ProximitySensor.Settings;

namespace RalveZa.Plugin.ProximitySensor.Library
{
    /// <summary>
    /// Results are typed dynamic, so the member a caller passes them to is bound at run time.
    /// Passing a value built for one library to the other library's API fails when that call runs,
    /// not at compile time.
    /// </summary>
    public static class SettingsWrapper
    {
        //Provides ICSS or ISAI FeatureType based on the value passed
        public static dynamic GetIntelFeatureType(IntelFeatureType pFeatureType)
        {
            // The flag is read anew on every call, so a result follows the flag's current value
            // and is not cached. Each ternary's two branches are different enum types, and C#
            // needs a common type for them; casting one branch to object makes the whole
            // expression object, boxing the enum.
            switch (pFeatureType)
            {
                case (IntelFeatureType.LOCK):
                    // Worked case: LOCK with IsICSSLibrary true gives
                    // ContextSensingClient.FeatureType.LockOnLeave. With the flag false it gives a
                    // boxed HumanPresenceServiceClient.FeatureType.LockOnLeave.
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureType.LockOnLeave : (object)HumanPresenceServiceClient.FeatureType.LockOnLeave;
                case (IntelFeatureType.WAKE):
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureType.WakeOnApproach : (object)HumanPresenceServiceClient.FeatureType.WakeOnApproach;
                case (IntelFeatureType.APPLICATION):
                    // APPLICATION maps to the custom application-customization type, while
                    // NOLOCKONPRESENCE, next, maps to the app-suspend-lock one.
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureType.ApplicationCustomizationCustom : (object)HumanPresenceServiceClient.FeatureType.ApplicationCustomizationCustom;
                case (IntelFeatureType.NOLOCKONPRESENCE):
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureType.ApplicationCustomizationAppSuspendLock : (object)HumanPresenceServiceClient.FeatureType.ApplicationCustomizationAppSuspendLock;
                case (IntelFeatureType.ADAPTIVEDIMMING):
                    // The throw expression needs no object cast because it has no type of its own.
                    // Adaptive dimming therefore maps only under ContextSensingClient; with the
                    // flag false this case throws instead of returning.
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureType.DimCustom : throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - This feature type is not supported.");
                default:
                    // Reached by any value outside the five declared members, for example
                    // (IntelFeatureType)7, whatever the flag holds.
                    throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching feature type");
            }
        }
        //Provides ICSS or ISAI SettingsAccessType based on the value passed
        public static dynamic GetIntelSettingAccessType(IntelSettingsAccessType pSettingsAccessType)
        {
            // All three access types exist under the same names in both libraries, so only an
            // undeclared value, such as (IntelSettingsAccessType)5, reaches the throwing default.
            switch (pSettingsAccessType)
            {
                case IntelSettingsAccessType.LOCAL:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.SettingsAccessType.Local : (object)HumanPresenceServiceClient.SettingsAccessType.Local;
                case IntelSettingsAccessType.GLOBAL:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.SettingsAccessType.Global : (object)HumanPresenceServiceClient.SettingsAccessType.Global;
                case IntelSettingsAccessType.RESERVED:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.SettingsAccessType.Reserved : (object)HumanPresenceServiceClient.SettingsAccessType.Reserved;
                default:
                    throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching SettingsAccessType");
            }
        }
        //Provides ICSS or ISAI FeatureProperty based on the value passed
        public static dynamic GetIntelFeatureProperty(IntelFeatureProperty pFeatureProperty)
        {
            // Several properties carry different member names in the two libraries. For example,
            // ExternalMonitor becomes WhiteListMonitors in both, and DisplayOff becomes
            // UserPresenceLockDisplayOffOption only under ContextSensingClient. This switch is the
            // single place those renamings are recorded.
            switch (pFeatureProperty)
            {
                case IntelFeatureProperty.PreDimInterval:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.PreDimInterval : (object)HumanPresenceServiceClient.FeatureProperty.PreDimInterval;
                case IntelFeatureProperty.DimmingInterval:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.DimmingInterval : (object)HumanPresenceServiceClient.FeatureProperty.DimmingInterval;
                case IntelFeatureProperty.NotPresentDimTarget:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.NotPresentDimTarget : (object)HumanPresenceServiceClient.FeatureProperty.NotPresentDimTarget;
                case IntelFeatureProperty.LockAfterDimInterval:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.LockAfterDimInterval : (object)HumanPresenceServiceClient.FeatureProperty.LockAfterDimInterval;
                case IntelFeatureProperty.WaitInterval:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.WaitInterval : (object)HumanPresenceServiceClient.FeatureProperty.WaitInterval;
                case IntelFeatureProperty.DimScreen:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.DimScreen : (object)HumanPresenceServiceClient.FeatureProperty.DimScreen;
                case IntelFeatureProperty.ExternalMonitor:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.WhiteListMonitors : (object)HumanPresenceServiceClient.FeatureProperty.WhiteListMonitors;
                case IntelFeatureProperty.EnableWithExtMonitor:
                    // Under ContextSensingClient this case yields the same member as
                    // EnableAdaptiveDimmingWithExternalMonitor further down. Under
                    // HumanPresenceServiceClient it yields that library's EnableWithExtMonitor.
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.EnableAdaptiveDimmingWithExternalMonitor : (object)HumanPresenceServiceClient.FeatureProperty.EnableWithExtMonitor;
                case IntelFeatureProperty.DisplayOff:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.UserPresenceLockDisplayOffOption : (object)HumanPresenceServiceClient.FeatureProperty.DisplayOff;
                case IntelFeatureProperty.DisplayOffAfterLock:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.DisplayOffAfterLock : (object)HumanPresenceServiceClient.FeatureProperty.DisplayOffAfterLock;
                case IntelFeatureProperty.PowerRequest:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.ClientAppRequestsList : (object)HumanPresenceServiceClient.FeatureProperty.PowerRequest;
                case IntelFeatureProperty.UserInteraction:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.UserInteractionTriggeredAction : (object)HumanPresenceServiceClient.FeatureProperty.UserInteraction;
                case IntelFeatureProperty.PlaySoundOnLock:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.PlaySoundOnLock : (object)HumanPresenceServiceClient.FeatureProperty.PlaySoundOnLock;
                case IntelFeatureProperty.ValidLidModeList:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.WakeupLidModeList : (object)HumanPresenceServiceClient.FeatureProperty.ValidLidModeList;
                case IntelFeatureProperty.ValidHingeAngleRangeList:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.WakeupHingeAngleRangeList : (object)HumanPresenceServiceClient.FeatureProperty.ValidHingeAngleRangeList;
                case IntelFeatureProperty.WakeOnLowBattery:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.LowBattery : (object)HumanPresenceServiceClient.FeatureProperty.WakeOnLowBattery;
                case IntelFeatureProperty.LowBatteryRemainingMinutesLimit:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.RemainingMinutesLimit : (object)HumanPresenceServiceClient.FeatureProperty.LowBatteryRemainingMinutesLimit;
                case IntelFeatureProperty.LowBatteryRemainingPercentageLimit:
                    // The object cast sits on the first branch here because the other branch is
                    // null, which has no type to unify with. With the flag false the caller
                    // receives null rather than an exception and must check for it.
                    return PersistentSettings.IsICSSLibrary ? (object)ContextSensingClient.FeatureProperty.RemainingPercentageLimit : null;
                case IntelFeatureProperty.EnableOnBattery:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.EnableAdaptiveDimmingOnBattery : (object)HumanPresenceServiceClient.FeatureProperty.EnableOnBattery;
                case IntelFeatureProperty.EnabledEvents:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.EnabledEvents : (object)HumanPresenceServiceClient.FeatureProperty.EnabledEvents;
                case IntelFeatureProperty.MockItemsDir:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.CustomKitMockItemsDir : (object)HumanPresenceServiceClient.FeatureProperty.MockItemsDir;
                case IntelFeatureProperty.LaunchOnUserLogIn:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.LaunchOnWindowsLogon : (object)HumanPresenceServiceClient.FeatureProperty.LaunchOnUserLogIn;
                case IntelFeatureProperty.AppName:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.AppName : (object)HumanPresenceServiceClient.FeatureProperty.AppName;
                case IntelFeatureProperty.Protocol:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.MonitoringMechanism : (object)HumanPresenceServiceClient.FeatureProperty.Protocol;
                case IntelFeatureProperty.MonitorApp:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.MonitoringURL : (object)HumanPresenceServiceClient.FeatureProperty.MonitorApp;
                case IntelFeatureProperty.FeatureEnabled:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.FeatureEnabled : (object)HumanPresenceServiceClient.FeatureProperty.FeatureEnabled;
                case IntelFeatureProperty.PrivacyEnabled:
                    // From here down, every case exists only under ContextSensingClient and throws
                    // the same message as the default when the flag is false.
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.PrivacyEnabled : throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching FeatureProperty");
                case IntelFeatureProperty.MispredictionFaceDetection:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.MispredictionFaceDetection : throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching FeatureProperty");
                // Differs from EnableWithExtMonitor above, which maps to the same
                // ContextSensingClient member but also has a HumanPresenceServiceClient
                // counterpart.
                case IntelFeatureProperty.EnableAdaptiveDimmingWithExternalMonitor:
                    return PersistentSettings.IsICSSLibrary? ContextSensingClient.FeatureProperty.EnableAdaptiveDimmingWithExternalMonitor : throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching FeatureProperty");
                case IntelFeatureProperty.MispredictionTimeWindow:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.MispredictionTimeWindow : throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching FeatureProperty");
                case IntelFeatureProperty.Misprediction1DimWaitTime:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.MispredictionHistory1DimWaitTime : throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching FeatureProperty");
                case IntelFeatureProperty.Misprediction2DimWaitTime:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.MispredictionHistory2DimWaitTime : throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching FeatureProperty");
                case IntelFeatureProperty.Misprediction3DimWaitTime:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.MispredictionHistory3DimWaitTime : throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching FeatureProperty");
                case IntelFeatureProperty.Misprediction4DimWaitTime:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.MispredictionHistory4DimWaitTime : throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching FeatureProperty");
                case IntelFeatureProperty.DisengagedDimmingInterval:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.DisengagedAdaptiveDimmingDimTargetWaitTime : throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching FeatureProperty");
                case IntelFeatureProperty.DisengagedDimTarget:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.DisengagedAdaptiveDimmingDimTarget : throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching FeatureProperty");
                case IntelFeatureProperty.DisengagedDimWaitTime:
                    return PersistentSettings.IsICSSLibrary ? ContextSensingClient.FeatureProperty.DisengagedAdaptiveDimmingDisengageTransitionTime : throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching FeatureProperty");
                // Also reached by declared members that have no case, PowerRequestExes among them,
                // so those throw under either library.
                default:
                    throw new System.NotImplementedException(Plugin<ProximitySensor>.Instance.PluginName + " - Provided parameter doesn't have matching FeatureProperty");
            }
        }

        //Enum types that track and consolidate the values mapped onto the ICSS or ISAI types
        //If a feature/property is not supported in ISAI or ICSS, the mapping throws a NotImplementedException

        //IntelFeatureType
        //Changes to this have to be synchronized with the GetIntelFeatureType
        public enum IntelFeatureType
        {
            /// <summary>
            /// Counting starts at 0 and each later member adds one, so WAKE is 1 and
            /// ADAPTIVEDIMMING is 4. Inserting a member before an existing one shifts the numbers
            /// of all that follow.
            /// </summary>
            LOCK = 0,
            WAKE,
            APPLICATION,
            NOLOCKONPRESENCE,
            ADAPTIVEDIMMING
        }

        //IntelSettingsAccessType
        //Changes to this have to be synchronized with the GetIntelSettingAccessType
        public enum IntelSettingsAccessType
        {
            /// <summary>
            /// LOCAL is 0, GLOBAL 1 and RESERVED 2. Each maps to the same-named member in whichever
            /// library is active.
            /// </summary>
            LOCAL = 0,
            GLOBAL,
            RESERVED
        }
        //IntelFeatureProperty
        //Changes to this have to be synchronized with the GetIntelFeatureProperty
        public enum IntelFeatureProperty
        {
            /// <summary>
            /// Values run in declaration order from 0: DisplayOffAfterLock is 9, PowerRequestExes
            /// 10, PowerRequest 11 and DisengagedDimWaitTime 37. Adding or reordering members
            /// changes these numbers for every later entry.
            /// </summary>
            PreDimInterval = 0,
            DimmingInterval,
            NotPresentDimTarget,
            LockAfterDimInterval ,
            WaitInterval,
            DimScreen,
            ExternalMonitor,
            EnableWithExtMonitor ,
            DisplayOff ,
            DisplayOffAfterLock ,
            /// <summary>
            /// GetIntelFeatureProperty has no case for this member, so mapping it always ends in
            /// the default's NotImplementedException.
            /// </summary>
            PowerRequestExes,
            PowerRequest ,
            UserInteraction ,
            PlaySoundOnLock ,
            ValidLidModeList ,
            ValidHingeAngleRangeList ,
            WakeOnLowBattery ,
            LowBatteryRemainingMinutesLimit ,
            EnableOnBattery ,
            EnabledEvents ,
            MockItemsDir ,
            LaunchOnUserLogIn ,
            AppName ,
            Protocol ,
            MonitorApp ,
            FeatureEnabled ,
            /// <summary>
            /// Declared after FeatureEnabled, giving it the value 26. It is the only property whose
            /// mapping returns null under HumanPresenceServiceClient.
            /// </summary>
            LowBatteryRemainingPercentageLimit,
            PrivacyEnabled,
            EnableAdaptiveDimmingWithExternalMonitor,
            MispredictionFaceDetection,
            MispredictionTimeWindow,
            Misprediction1DimWaitTime,
            Misprediction2DimWaitTime,
            Misprediction3DimWaitTime,
            Misprediction4DimWaitTime,
            DisengagedDimmingInterval,
            DisengagedDimTarget,
            DisengagedDimWaitTime,
        }
    }
}
