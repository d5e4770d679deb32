// Part of the stand-ins for Intel's presence SDK clients (ContextSensingClient.dll of the Intel Context Sensing SDK,
// HumanPresenceServiceClient.dll of the Intel User Awareness SDK), built into both from this folder.
// AppFeatures: the options of ApplicationCustomizationCustom (the application that customizes the service).
#if CONTEXT_SENSING
namespace ContextSensingClient
#else
namespace HumanPresenceServiceClient
#endif
{
    public class AppFeatures : FeatureSetting
    {
        public string AppName => Get(FeatureProperty.AppName, string.Empty);

        public object EnabledEvents => Get(FeatureProperty.EnabledEvents, new string[0]);

#if CONTEXT_SENSING
        public bool MonitorApp => Get(FeatureProperty.MonitoringURL, true);

        public bool LaunchOnUserLogIn => Get(FeatureProperty.LaunchOnWindowsLogon, true);

        public bool PrivacyEnabled => Get(FeatureProperty.PrivacyEnabled, false);
#else
        public bool MonitorApp => Get(FeatureProperty.MonitorApp, true);

        public bool LaunchOnUserLogIn => Get(FeatureProperty.LaunchOnUserLogIn, true);
#endif
    }
}
