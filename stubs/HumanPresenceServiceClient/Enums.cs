// Part of the stand-in for HumanPresenceServiceClient.dll (Intel User Awareness SDK client); the shared part is in ../IntelPresenceSdk.
// The SDK's enumerations, with the members its callers use.
namespace HumanPresenceServiceClient
{
    public enum FeatureType
    {
        LockOnLeave,
        WakeOnApproach,
        ApplicationCustomizationCustom,
        ApplicationCustomizationAppSuspendLock
    }

    public enum SettingsAccessType
    {
        Local,
        Global,
        Reserved
    }

    public enum ResponseType
    {
        EnableSuccess,
        DisableSuccess
    }

    public enum EventType
    {
        ExternalMonitorConnected,
        UserDetected
    }

    public enum ErrorType
    {
        ContextSensingNotInstalled
    }

    public enum FeatureProperty
    {
        PreDimInterval,
        DimmingInterval,
        NotPresentDimTarget,
        LockAfterDimInterval,
        WaitInterval,
        DimScreen,
        WhiteListMonitors,
        EnableWithExtMonitor,
        DisplayOff,
        DisplayOffAfterLock,
        PowerRequest,
        UserInteraction,
        PlaySoundOnLock,
        ValidLidModeList,
        ValidHingeAngleRangeList,
        WakeOnLowBattery,
        LowBatteryRemainingMinutesLimit,
        EnableOnBattery,
        EnabledEvents,
        MockItemsDir,
        LaunchOnUserLogIn,
        AppName,
        Protocol,
        MonitorApp,
        FeatureEnabled
    }
}
