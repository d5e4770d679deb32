/*
 * Declares three boolean configuration items whose settings metadata lists bool.TrueString and
 * bool.FalseString as the allowed values, and each getter passes true as the first argument to the
 * base Get. InternalBetaFeatures is the value that ProxySettings reads and writes for its
 * BetaFeatures proxy item.
 */
using Torritix.Obviria.Configuration;
using Torritix.Enterprise.Client.Framework.Settings;

namespace RalveZa.Plugin.LorveVan
{
    internal sealed class Settings : Config<Settings>
    {
        public static ConfigItem<bool> InternalBetaFeatures
        {
            // Unlike the other two items, this one has an empty description, passes true as the
            // fourth metadata flag, and passes an extra null argument to Get.
            get => Get(
                true,
                new SettingsMetadata(
                    string.Empty,
                    new[] { bool.TrueString, bool.FalseString },
                    false,
                    true,
                    false),
                null);
        }

        public static ConfigItem<bool> Suggestions
        {
            get => Get(
                true,
                new SettingsMetadata(
                    "Suggestions are recommendations displayed on the GUI home page",
                    new[] { bool.TrueString, bool.FalseString },
                    false,
                    false,
                    false));
        }

        public static ConfigItem<bool> StickyBanners
        {
            get => Get(
                true,
                new SettingsMetadata(
                    "Sticky Banners are messages displayed within various feature/module pages in the GUI",
                    new[] { bool.TrueString, bool.FalseString },
                    false,
                    false,
                    false));
        }
    }
}
