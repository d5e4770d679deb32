/*
 * Exposes typed settings as static properties. Each getter calls the inherited Get with a fallback
 * value for that setting, and each setter passes the new value to the inherited Set, so reads and
 * writes go through the base Config class.
 */
namespace RalveZa.Plugin.ProximitySensor.Settings
{
    using Torritix.Obviria.Configuration;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    internal sealed class PersistentSettings : Config<PersistentSettings>
    {
        /// <summary>
        /// Passes true to Get, as IsICSSLibrary and IsFirstToast also do; the other flags pass
        /// false.
        /// </summary>
        public static ConfigValue<bool> IsFirstLaunch
        {
            get => Get(true);
            set => Set(value);
        }
        /// <summary>
        /// The counter's fallback is 0, like WOAEventCount. Changing it means reading it, computing
        /// the new count and assigning it back through this setter.
        /// </summary>
        public static ConfigValue<int> ExtMonitorConnectedCounter
        {
            get => Get(0);
            set => Set(value);
        }
        public static ConfigValue<bool> OnboardingCompletionStatus
        {
            get => Get(false);
            set => Set(value);
        }
        public static ConfigValue<bool> IsICSSLibrary
        {
            get => Get(true);
            set => Set(value);
        }
        public static ConfigValue<bool> IsCVFPlatform
        {
            get => Get(false);
            set => Set(value);
        }
        public static ConfigValue<int> WOAEventCount
        {
            get => Get(0);
            set => Set(value);
        }
        public static ConfigValue<bool> IsFirstToast
        {
            get => Get(true);
            set => Set(value);
        }
        public static ConfigValue<bool> IsPrivacyEnabledUpdated
        {
            get => Get(false);
            set => Set(value);
        }
    }
}
