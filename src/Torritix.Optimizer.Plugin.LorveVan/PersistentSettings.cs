/*
 * Declares five persisted onboarding and initial-settings values. Each is a static property that
 * reads and writes through the Config<PersistentSettings> base, using a key string identical to
 * the property name. Each getter passes a literal first argument to Get: true, false, 0 or an
 * empty string. Nothing here limits the retry count or checks the InitialSettings string.
 */
using Torritix.Obviria.Configuration;
using Torritix.Enterprise.Client.Framework.Settings;

namespace RalveZa.Plugin.LorveVan
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class PersistentSettings : Config<PersistentSettings>
    {

        public static ConfigValue<bool> IsFirstLaunch
        {
            get => Get(true, "IsFirstLaunch");
            set => Set(value, "IsFirstLaunch");
        }

        public static ConfigValue<bool> GUIOnboardingComplete
        {
            get => Get(false, "GUIOnboardingComplete");
            set => Set(value, "GUIOnboardingComplete");
        }

        public static ConfigValue<int> OnboardingToastRetryCount
        {
            get => Get(0, "OnboardingToastRetryCount");
            set => Set(value, "OnboardingToastRetryCount");
        }

        public static ConfigValue<string> InitialSettings
        {
            get => Get("", "InitialSettings");
            set => Set(value, "InitialSettings");
        }

        public static ConfigValue<bool> InitialSettingsSent
        {
            get => Get(false, "InitialSettingsSent");
            set => Set(value, "InitialSettingsSent");
        }
    }
}
