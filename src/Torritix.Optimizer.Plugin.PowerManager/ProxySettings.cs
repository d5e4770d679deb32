/*
 * Exposes power-related settings as an array of named get/set accessors, each with a description
 * and, for most, a list of allowed values. The static constructor runs once, before the class is
 * first used, and binds each setting name to calls on the shared static agents (power, Bluetooth,
 * location, knob settings) or on PowerPlan. The thermal-mode setting is added only when the knob
 * settings report at least one supported mode, so ItemArray holds eight or nine items.
 */
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract;
using RalveZa.Contract.PowerManager;
using RalveZa.Contract.Settings;
using RalveZa.Plugin.PowerManager.SMBios;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveZa.Plugin.PowerManager
{
    /// <summary>
    /// PowerManager settings proxy.
    /// </summary>
    internal sealed class ProxySettings
    {
        /// <summary>
        /// Knob Setting
        /// </summary>
        private static IKnobSettings _KnobSettings = new KnobSettings();

        /// <summary>
        /// The bluetooth agent instance.
        /// </summary>
        private static readonly BluetoothAgent _BluetoothAgent = new BluetoothAgent();

        /// <summary>
        /// The location agent instance.
        /// </summary>
        private static readonly LocationAgent _LocationAgent = new LocationAgent();

        /// <summary>
        /// The power class instance.
        /// </summary>
        private static readonly PowerWrapper _Power = new PowerWrapper();

        /// <summary>
        /// Gets proxy settings array.
        /// </summary>
        public static ProxySettingsItem[] ItemArray { get; }

        /// <summary>
        /// Builds the proxy settings array.
        /// </summary>
        static ProxySettings()
        {
            // The order of this list is the order of ItemArray, and field initializers have
            // already run, so every agent used below exists.
            var items = new List<ProxySettingsItem>
            {
                new ProxySettingsItem(new SettingsName("Settings.BatterySaver"),
                    value =>
                    {
                        // The value is cast rather than parsed, so a caller must pass a
                        // BatterySaverState, not its name as text.
                        _Power.SetState((BatterySaverState)value);
                    },
                    () => _Power.GetState(),
                    new SettingsMetadata("Battery Saver state")),
                new ProxySettingsItem(new SettingsName("Settings.PlayingVideo"),
                    value =>
                    {
                        // The value is passed through unconverted; the allowed values in the
                        // metadata are the enum's names with Unknown removed, so Unknown is never
                        // offered to callers.
                        _Power.SetPlayingVideo(value);
                    },
                    () => _Power.GetPlayingVideo(),
                    new SettingsMetadata(
                        "Playing video state",
                        ((Power.Power.PlayingVideo[])Enum.GetValues(typeof(Power.Power.PlayingVideo)))
                            .Where(playingVideo => playingVideo != Power.Power.PlayingVideo.Unknown)
                            .Select(playingVideo => playingVideo.ToString())
                            .ToArray())),
                new ProxySettingsItem(new SettingsName("Settings.VideoPlaybackQuality"),
                    value =>
                    {
                        // As with PlayingVideo, conversion is left to _Power, and the offered
                        // names exclude Unknown.
                        _Power.SetVideoPlaybackQuality(value);
                    },
                    () => _Power.GetVideoPlaybackQuality(),
                    new SettingsMetadata(
                        "Video playback quality state",
                        ((Power.Power.VideoPlaybackQuality[])Enum.GetValues(typeof(Power.Power.VideoPlaybackQuality)))
                            .Where(videoPlaybackQuality => videoPlaybackQuality != Power.Power.VideoPlaybackQuality.Unknown)
                            .Select(videoPlaybackQuality => videoPlaybackQuality.ToString())
                            .ToArray())),
                new ProxySettingsItem(new SettingsName("Settings.IntelGfxPowerPlan"),
                    value =>
                    {
                        // Same pattern again: the value goes to _Power as is, and Unknown is
                        // filtered out of the advertised names.
                        _Power.SetIntelGfxPowerPlan(value);
                    },
                    () => _Power.GetIntelGfxPowerPlan(),
                    new SettingsMetadata(
                        "Intel gfx power plan state",
                        ((Power.Power.IntelGfxPowerPlan[])Enum.GetValues(typeof(Power.Power.IntelGfxPowerPlan)))
                            .Where(intelGfxPowerPlan => intelGfxPowerPlan != Power.Power.IntelGfxPowerPlan.Unknown)
                            .Select(intelGfxPowerPlan => intelGfxPowerPlan.ToString())
                            .ToArray())),
                new ProxySettingsItem(new SettingsName("Settings.Bluetooth"),
                    value =>
                    {
                        // The value is turned into text and then into a bool, so "True", "true" or
                        // "Enabled" switch Bluetooth on, and any other text switches it off.
                        _BluetoothAgent.SetState(StringToBool(value.ToString()));
                    },
                    () =>
                    {
                        // The getter returns whatever the agent reports, which is not re-mapped to
                        // the advertised "True"/"False" strings here.
                        return _BluetoothAgent.GetState();
                    },
                    new SettingsMetadata("Bluetooth adapter state", new string[] { "True", "False" })),
                new ProxySettingsItem(new SettingsName("Settings.Location"),
                    value =>
                    {
                        // The advertised values are "Enabled"/"Disabled", and StringToBool accepts
                        // "True" as well; any other text disables location access.
                        _LocationAgent.SetState(StringToBool(value.ToString()));
                    },
                    () =>
                    {
                        // The location state is returned straight from the agent without
                        // conversion.
                        return _LocationAgent.GetState();
                    },
                    new SettingsMetadata("Location access state", new string[] { "Enabled", "Disabled" })),
                new ProxySettingsItem(new SettingsName("Settings.PowerPlan"),
                    value =>
                    {
                        // The value must already be a string; the cast throws InvalidCastException
                        // for any other non-null type.
                        return PowerPlan.SetCurrentPowerPlan((string)value);
                    },
                    PowerPlan.GetCurrentPowerPlan,
                    new SettingsMetadata("Get or set power plan")),
                new ProxySettingsItem(new SettingsName("Settings.EPP"),
                    value =>
                    {
                         // Enum.Parse matches the text against EffectivePowerMode names
                         // (case-sensitive by default) and throws ArgumentException when none
                         // matches, before SetEPP is ever reached.
                         _Power.SetEPP((EffectivePowerMode)Enum.Parse(typeof(EffectivePowerMode), value.ToString()));
                    },
                    () => _Power.GetEPP().Result,
                    new SettingsMetadata("Get or set EPP", Enum.GetNames(typeof(EffectivePowerMode))))
            };

            // The supported modes are read once here, so the list of allowed thermal modes is
            // fixed for the life of the process.
            List<ThermalMode> supportedThermalModes = _KnobSettings.GetSupportedThermalMode();

            // With an empty list there is no valid value to offer, so the USTT setting is left out
            // entirely rather than exposed with no choices.
            if (supportedThermalModes.Count > 0)
            {
                // Appended last, so when it exists it is always the final element of ItemArray.
                items.Add(
                    new ProxySettingsItem(new SettingsName("Settings.USTT"),
                        value =>
                        {
                             // The raw value is handed to the knob settings unconverted.
                             _KnobSettings.SetThermalMode(value);
                        },
                        () =>
                        {
                             // Returns the current mode as reported by the knob settings.
                             return _KnobSettings.GetThermalMode();
                        },
                        new SettingsMetadata("User Selectable Thermal Tables",
                                                supportedThermalModes.Select(x => x.ToString()).ToArray())));
            }

            // A copy is stored as an array, so later changes to the local list cannot affect
            // ItemArray.
            ItemArray = items.ToArray();
        }

        /// <summary>
        /// Converts string to boolean.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <returns>The converted bool.</returns>
        private static bool StringToBool(string value)
        {
            // The match ignores case. For example, "enabled" and "TRUE" give true, while "Yes",
            // "1" or null give false.
            return new string[] { "Enabled", "True" } // Multiple values for true
                .Any(x => string.Equals(x, value, StringComparison.OrdinalIgnoreCase));
        }

    }
}
