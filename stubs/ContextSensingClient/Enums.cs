// Part of the stand-in for ContextSensingClient.dll (Intel Context Sensing SDK client); the shared part is in ../IntelPresenceSdk.
// The SDK's enumerations, with the members its callers use.
namespace ContextSensingClient
{
    public enum FeatureType
    {
        LockOnLeave,
        WakeOnApproach,
        ApplicationCustomizationCustom,
        ApplicationCustomizationAppSuspendLock,
        DimCustom,
        HumanPresence,
        LiveMotion,
        Identity,
        WalkAway,
        Attention
    }

    public enum SettingsAccessType
    {
        Local,
        Global,
        Reserved,
        PersistedOnly
    }

    public enum ResponseType
    {
        ENABLE_RESPONSE,
        DISABLE_RESPONSE
    }

    public enum EventType
    {
        EVENT_EXTMON,
        EVENT_WOA
    }

    public enum ErrorType
    {
        ERROR_DEPENDENCY_MISSING,
        ERROR_SERVICE_NOT_READY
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
        EnableAdaptiveDimmingWithExternalMonitor,
        UserPresenceLockDisplayOffOption,
        DisplayOffAfterLock,
        ClientAppRequestsList,
        UserInteractionTriggeredAction,
        PlaySoundOnLock,
        WakeupLidModeList,
        WakeupHingeAngleRangeList,
        LowBattery,
        RemainingMinutesLimit,
        RemainingPercentageLimit,
        EnableAdaptiveDimmingOnBattery,
        EnabledEvents,
        CustomKitMockItemsDir,
        LaunchOnWindowsLogon,
        AppName,
        MonitoringMechanism,
        MonitoringURL,
        FeatureEnabled,
        PrivacyEnabled,
        MispredictionFaceDetection,
        MispredictionTimeWindow,
        MispredictionHistory1DimWaitTime,
        MispredictionHistory2DimWaitTime,
        MispredictionHistory3DimWaitTime,
        MispredictionHistory4DimWaitTime,
        DisengagedAdaptiveDimmingDimTargetWaitTime,
        DisengagedAdaptiveDimmingDimTarget,
        DisengagedAdaptiveDimmingDisengageTransitionTime
    }
}
