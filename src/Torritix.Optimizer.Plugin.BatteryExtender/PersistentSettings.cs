/*
 * Holds the plugin's persisted values as static properties, each read through Get with a default
 * and a key name and written through Set under that same key. SetPersonaState copies pre-change
 * power setting values here when asked to save old state, and PersonaSettings keeps its one-time
 * notification flag here. Callers assign and test plain bool, string and uint values directly,
 * relying on the ConfigValue wrapper's conversions.
 */
using Torritix.Obviria.Configuration;
using System;

namespace RalveZa.Plugin.BatteryExtender
{
    public sealed class PersistentSettings : Config<PersistentSettings>
    {
        public static ConfigValue<string> lastPowerEvent
        {
            get { return Get<string>(@"AC", "lastPowerEvent"); }
            set { Set(value, "lastPowerEvent"); }
        }

        public static ConfigValue<Int32> retryCount
        {
            get { return Get<Int32>(0, "retryCount"); }
            set { Set(value, "retryCount"); }
        }

        public static ConfigValue<Persona> personaDetected
        {
            get { return Get<Persona>(Persona.None, "personaDetected"); }
            set { Set(value, "personaDetected"); }
        }
        public static ConfigValue<Persona> lastPersonaSet
        {
            get { return Get<Persona>(Persona.None, "lastPersonaSet"); }
            set { Set(value, "lastPersonaSet"); }
        }

        /// <summary>
        /// Holds only the battery saver's charge trigger, copied by SetBatterSaver, not its Active
        /// or Enabled flags; defaults to 20 when nothing is stored.
        /// </summary>
        public static ConfigValue<UInt32> batterySaverState
        {
            get { return Get<UInt32>(20, "batterySaverState"); }
            set { Set(value, "batterySaverState"); }
        }

        public static ConfigValue<string> usttMode
        {
            get { return Get<string>(@"", "usttMode"); }
            set { Set(value, "usttMode"); }
        }

        /// <summary>
        /// Stored as a bool read from the location setting, while SetLocationState takes its target
        /// as a string; defaults to true.
        /// </summary>
        public static ConfigValue<bool> locationState
        {
            get { return Get<bool>(true, "locationState"); }
            set { Set(value, "locationState"); }
        }

        /// <summary>
        /// Raw string values copied from the matching power settings by SetPersonaState before any
        /// change is written.
        /// </summary>
        public static ConfigValue<string> videoPlaybackState
        {
            get { return Get<string>(@"", "videoPlaybackState"); }
            set { Set(value, "videoPlaybackState"); }
        }

        public static ConfigValue<string> playingVideoState
        {
            get { return Get<string>(@"", "playingVideoState"); }
            set { Set(value, "playingVideoState"); }
        }

        /// <summary>
        /// Stored as a bool like locationState, with a default of false.
        /// </summary>
        public static ConfigValue<bool> blueToothState
        {
            get { return Get<bool>(false, "blueToothState"); }
            set { Set(value, "blueToothState"); }
        }

        public static ConfigValue<string> intelGfxPowerPlanState
        {
            get { return Get<string>(@"", "intelGfxPowerPlanState"); }
            set { Set(value, "intelGfxPowerPlanState"); }
        }

        /// <summary>
        /// Once true, the Corridor Warrior and Marathon personas skip the change toast; it is set
        /// after the first prompt attempt whether or not a toast was actually sent.
        /// </summary>
        public static ConfigValue<bool> notifiedUserOfPowerChange
        {
            get { return Get<bool>(false, "notifiedUserOfPowerChange"); }
            set { Set(value, "notifiedUserOfPowerChange"); }
        }

    }
}
