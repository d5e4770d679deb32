// Part of the stand-ins for Intel's presence SDK clients (ContextSensingClient.dll of the Intel Context Sensing SDK,
// HumanPresenceServiceClient.dll of the Intel User Awareness SDK), built into both from this folder.
// WakeFeatures: the options of WakeOnApproach; unset options have the Intel defaults.
#if CONTEXT_SENSING
namespace ContextSensingClient
#else
namespace HumanPresenceServiceClient
#endif
{
    public class WakeFeatures : FeatureSetting
    {
        public bool WOAEnabled => Get(FeatureProperty.FeatureEnabled, false);

#if CONTEXT_SENSING
        public bool WakeOnLowBattery => Get(FeatureProperty.LowBattery, false);

        public bool EnableWakeWithExternalMonitor => Get(FeatureProperty.EnableAdaptiveDimmingWithExternalMonitor, true);

        public int LowBatteryRemainingMinutesLimit => Get(FeatureProperty.RemainingMinutesLimit, 30);

        public object ValidLidModeList => Get(FeatureProperty.WakeupLidModeList, new int[0]);

        public object ValidHingeAngleRangeList => Get(FeatureProperty.WakeupHingeAngleRangeList, new int[0, 2]);
#else
        public bool WakeOnLowBattery => Get(FeatureProperty.WakeOnLowBattery, false);

        public bool EnableWakeWithExternalMonitor => Get(FeatureProperty.EnableWithExtMonitor, true);

        public int LowBatteryRemainingMinutesLimit => Get(FeatureProperty.LowBatteryRemainingMinutesLimit, 30);

        public object ValidLidModeList => Get(FeatureProperty.ValidLidModeList, new int[0]);

        public object ValidHingeAngleRangeList => Get(FeatureProperty.ValidHingeAngleRangeList, new int[0, 2]);
#endif
    }
}
