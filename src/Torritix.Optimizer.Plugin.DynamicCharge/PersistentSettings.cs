/*
 * Keeps values that must survive between runs as static properties backed by
 * Config<PersistentSettings> Get and Set, each with a default. Start and SetChargingMode use the
 * two mode values, where UnknownMode means nothing was recorded yet.
 */
using Torritix.Obviria.Configuration;
using RalveZa.Contract.Battery;

namespace RalveZa.Plugin.DynamicCharge
{
    // Local config store
    public sealed class PersistentSettings : Config<PersistentSettings>
    {
        static PersistentSettings()
        { }

        public PersistentSettings()
        { }

        public static ConfigValue<ChargingModes> lastChargingModeDetected
        {
            get { return Get(ChargingModes.UnknownMode); }
            set { Set(value); }
        }

        public static ConfigValue<ChargingModes> lastChargingModeSet
        {
            get { return Get(ChargingModes.UnknownMode); }
            set { Set(value); }
        }

        public static ConfigValue<int> UserNotificationCount
        {
            get { return Get(0); }
            set { Set(value); }
        }

        public static ConfigValue<int> retryCount
        {
            get { return Get(0); }
            set { Set(value); }
        }
    }
}
