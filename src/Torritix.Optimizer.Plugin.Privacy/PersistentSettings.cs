/*
 * Persisted plugin settings: three internal values track first launch, how many discoverability
 * toasts were shown and whether a privacy notification was ever seen, plus one user-facing switch
 * for privacy notifications.
 */
using Torritix.Obviria.Configuration;
using Torritix.Enterprise.Client.Framework.Settings;

namespace RalveZa.Plugin.Privacy
{
    internal sealed class PersistentSettings : Config<PersistentSettings>
    {
        internal static ConfigItem<bool> IsFirstLaunch => Get(true, new SettingsMetadata("", null, true, true, false), null, null);
        /// <summary>
        /// A value of 2 or more stops further discoverability toasts, and FindOutMore sets it
        /// straight to 2.
        /// </summary>
        internal static ConfigItem<int> DiscoverabilityDisplayCount => Get(0, new SettingsMetadata("", null, true, true, false), null, null);
        internal static ConfigItem<bool> HadPrivacyFeatureTriggered => Get(false, new SettingsMetadata("", null, true, true, false), null, null);
        /// <summary>
        /// Privacy.PluginSettings_ValueChanged reacts to a setting named EnablePrivacyNotifications
        /// by enabling or disabling the six privacy toasts.
        /// </summary>
        public static ConfigItem<bool> EnablePrivacyNotifications => Get(true, new SettingsMetadata("Enable/Disable Privacy Notifications", new string[2] { "True", "False" }, false, false, false));
    }
}
