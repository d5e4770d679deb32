using system = System;
using Torritix.Obviria.Configuration;
using RalveZa.Contract.Common;

namespace RalveZa.Plugin.BatteryExtender
{
    /// <summary>
    /// BatteryExtender configuration.
    /// </summary>
    public sealed class BatteryExtenderConfig : Config<BatteryExtenderConfig>
    {
        /// <summary>
        /// BatteryExtender Day interval to check if BatteryExtender states are the same.
        /// </summary>
        public static ConfigValue<int> PeriodicScanDayInterval
        {
            // 7 is passed to Get together with the property name; the private setter means only
            // this class can write the value.
            get => Get(7, nameof(PeriodicScanDayInterval));
            private set => Set(value, nameof(PeriodicScanDayInterval));
        }
        
    }
}
