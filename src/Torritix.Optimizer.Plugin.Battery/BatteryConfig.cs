using Torritix.Obviria.Configuration;

namespace RalveZa.Plugin.Battery
{
    /// <summary>
    /// Configured portions of battery plugin.
    /// </summary>
    internal sealed class BatteryConfig : Config<BatteryConfig>
    {
        /// <summary>
        /// The number of days we scan for BMU diffs for
        /// periodic analytics.
        /// Default is for a week.
        /// </summary>
        public static ConfigValue<int> PeriodicScanDayInterval
        {
            // Getter and setter use the same key string; keep them identical so both address one
            // setting.
            get { return Get<int>(7, "PeriodicScanDayInterval"); }
            // The setter is private, so only code inside this class can assign the interval.
            private set { Set<int>(value, "PeriodicScanDayInterval"); }
        }
    }
}
