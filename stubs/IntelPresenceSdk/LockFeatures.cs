// Part of the stand-ins for Intel's presence SDK clients (ContextSensingClient.dll of the Intel Context Sensing SDK,
// HumanPresenceServiceClient.dll of the Intel User Awareness SDK), built into both from this folder.
// LockFeatures: the options of LockOnLeave (walk-away lock); unset options have the Intel defaults.
#if CONTEXT_SENSING
namespace ContextSensingClient
#else
namespace HumanPresenceServiceClient
#endif
{
    public class LockFeatures : FeatureSetting
    {
        public bool WALEnabled => Get(FeatureProperty.FeatureEnabled, false);

        public int LockAfterDimInterval => Get(FeatureProperty.LockAfterDimInterval, 25000);

        public int PreDimInterval => Get(FeatureProperty.PreDimInterval, 30000);

        public int DimmingInterval => Get(FeatureProperty.DimmingInterval, 2000);

        public int WaitInterval => Get(FeatureProperty.WaitInterval, 5000);

        public int NotPresentDimTarget => Get(FeatureProperty.NotPresentDimTarget, 0);

#if CONTEXT_SENSING
        public bool EnableLockWithExternalMonitor => Get(FeatureProperty.EnableAdaptiveDimmingWithExternalMonitor, true);

        public object ValidLidModeList => Get(FeatureProperty.WakeupLidModeList, new int[0]);

        public object ValidHingeAngleRangeList => Get(FeatureProperty.WakeupHingeAngleRangeList, new int[0, 2]);
#else
        public bool EnableLockWithExternalMonitor => Get(FeatureProperty.EnableWithExtMonitor, true);

        public object ValidLidModeList => Get(FeatureProperty.ValidLidModeList, new int[0]);

        public object ValidHingeAngleRangeList => Get(FeatureProperty.ValidHingeAngleRangeList, new int[0, 2]);
#endif
    }
}
