using Torritix.Obviria.Configuration;

namespace RalveZa.Plugin.DynamicCharge
{
    /// <summary>
    /// Configuration settings for the Dynamic Charge plugin
    /// </summary>
    internal sealed class DynamicChargeConfig : Config<DynamicChargeConfig>
    {
        public DynamicChargeConfig() { }

        /// <summary>
        /// Defaults to 7 when not set, and the private setter keeps writes inside this class.
        /// </summary>
        public static ConfigValue<int> PeriodicScanDayInterval
        {
            get { return Get<int>(7); }
            private set { Set(value); }
        }
    }
}
