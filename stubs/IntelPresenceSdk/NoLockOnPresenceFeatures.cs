// Part of the stand-ins for Intel's presence SDK clients (ContextSensingClient.dll of the Intel Context Sensing SDK,
// HumanPresenceServiceClient.dll of the Intel User Awareness SDK), built into both from this folder.
// NoLockOnPresenceFeatures: the options of ApplicationCustomizationAppSuspendLock (no lock while present).
#if CONTEXT_SENSING
namespace ContextSensingClient
#else
namespace HumanPresenceServiceClient
#endif
{
    public class NoLockOnPresenceFeatures : FeatureSetting
    {
        public bool NLoPEnabled => Get(FeatureProperty.FeatureEnabled, false);

        public int WaitInterval => Get(FeatureProperty.WaitInterval, 5000);

#if CONTEXT_SENSING
        public int LowBatteryRemainingMinutesLimit => Get(FeatureProperty.RemainingMinutesLimit, 30);

        public bool EnableOnBattery => Get(FeatureProperty.EnableAdaptiveDimmingOnBattery, true);
#else
        public int LowBatteryRemainingMinutesLimit => Get(FeatureProperty.LowBatteryRemainingMinutesLimit, 30);

        public bool EnableOnBattery => Get(FeatureProperty.EnableOnBattery, true);
#endif
    }
}
