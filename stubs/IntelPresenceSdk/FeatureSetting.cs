// Part of the stand-ins for Intel's presence SDK clients (ContextSensingClient.dll of the Intel Context Sensing SDK,
// HumanPresenceServiceClient.dll of the Intel User Awareness SDK), built into both from this folder.
// FeatureSetting: the options of one feature as the service answers them; the kind follows the feature.
using System;
using System.Collections.Generic;

#if CONTEXT_SENSING
namespace ContextSensingClient
#else
namespace HumanPresenceServiceClient
#endif
{
    public class FeatureSetting
    {
#if CONTEXT_SENSING
        internal const ResponseType EnableResponse = ResponseType.ENABLE_RESPONSE;
        internal const ResponseType DisableResponse = ResponseType.DISABLE_RESPONSE;
#else
        internal const ResponseType EnableResponse = ResponseType.EnableSuccess;
        internal const ResponseType DisableResponse = ResponseType.DisableSuccess;
#endif

        internal Dictionary<FeatureProperty, object> Values { get; private set; } = new Dictionary<FeatureProperty, object>();

        internal static FeatureSetting Create(FeatureType featureType)
        {
            switch (featureType)
            {
                case FeatureType.LockOnLeave:
                    return new LockFeatures();
                case FeatureType.WakeOnApproach:
                    return new WakeFeatures();
                case FeatureType.ApplicationCustomizationCustom:
                    return new AppFeatures();
                case FeatureType.ApplicationCustomizationAppSuspendLock:
                    return new NoLockOnPresenceFeatures();
#if CONTEXT_SENSING
                case FeatureType.DimCustom:
                    return new AdaptiveDimmingFeatures();
#endif
                default:
                    return new FeatureSetting();
            }
        }

        internal FeatureSetting Copy()
        {
            FeatureSetting copy = (FeatureSetting)MemberwiseClone();
            copy.Values = new Dictionary<FeatureProperty, object>(Values);
            return copy;
        }

        protected T Get<T>(FeatureProperty property, T intelDefault)
        {
            return Values.TryGetValue(property, out object value) ? (T)Convert.ChangeType(value, typeof(T)) : intelDefault;
        }

        protected object Get(FeatureProperty property, object intelDefault)
        {
            return Values.TryGetValue(property, out object value) ? value : intelDefault;
        }
    }
}
