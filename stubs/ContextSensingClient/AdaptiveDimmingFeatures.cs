// Part of the stand-in for ContextSensingClient.dll (Intel Context Sensing SDK client); the shared part is in ../IntelPresenceSdk.
// AdaptiveDimmingFeatures: the options of DimCustom (adaptive dimming).
namespace ContextSensingClient
{
    public class AdaptiveDimmingFeatures : FeatureSetting
    {
        public bool ADEnabled => Get(FeatureProperty.FeatureEnabled, false);
    }
}
