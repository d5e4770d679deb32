/*
 * Holds the list of beta feature setting names, which starts with one entry; ProxySettings
 * switches each listed setting off when beta features are disabled.
 */
using Torritix.Obviria.Configuration;
using Torritix.Enterprise.Client.Framework.Settings;

namespace RalveZa.Plugin.LorveVan
{
    internal sealed class BetaFeatures : Config<BetaFeatures>
    {
        public static ConfigValue<string[]> FeatureList
        {
            get => Get<string[]>(
                new[]
                    {
                        "INetwork.OptimizeTraffic"
                    },
                "FeatureList");
            set => Set(value, "FeatureList");
        }
    }
}
