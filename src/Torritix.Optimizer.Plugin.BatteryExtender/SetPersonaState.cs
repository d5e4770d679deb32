/*
 * Applies individual power settings through the ISettings service resolved from the running
 * BatteryExtender plugin, addressing each by an IPowerManager.Settings name. Every setter except
 * SetEPP reads the current value first, optionally copies it into PersistentSettings, writes only
 * when the target differs, and returns false only when the write reports failure. SetEPP always
 * writes and saves nothing. Exceptions from resolving, reading or casting are not caught here and
 * reach the caller.
 */
using Torritix.Obviria.Logger;
using Torritix.Enterprise.Client.Framework;
using RalveZa.Contract.PowerManager;
using RalveZa.Contract.Settings;

namespace RalveZa.Plugin.BatteryExtender
{
    public class SetPersonaState : ISetPersonaState
    {
        /// <summary>
        /// Created under the PersonaSettings type, so entries from this class appear under that
        /// logger name.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PersonaSettings));
        /// <summary>
        /// Writes unconditionally, even when the mode already matches; returns true only if the
        /// settings call reports success.
        /// </summary>
        public bool SetEPP(EffectivePowerMode EppOverlay)
        {
            //Set EPP
            if (Plugin<BatteryExtender>.Instance.CommandRouter.Get<ISettings>().SetValue(new SettingsName("IPowerManager.Settings.EPP"), EppOverlay).IsSucceeded())
            {
            }
            else
            {
                _Logger.Error($"{nameof(SetPersonaState)}: Unable to set EPP to: {EppOverlay}");
                return false;
            }

            return true;
        }

        public EffectivePowerMode GetEPP()
        {
            // The stored value is cast directly, so a value of another type throws instead of
            // returning a default.
            return (EffectivePowerMode)Plugin<BatteryExtender>.Instance.CommandRouter.Get<ISettings>().GetValue(new SettingsName("IPowerManager.Settings.EPP"));
        }

        /// <summary>
        /// The name keeps its spelling because the interface declares it so; none of the persona
        /// methods shown call it.
        /// </summary>
        public bool SetBatterSaver(bool active, uint batteryChargeTrigger, bool enabled, bool saveOldState)
        {
            //Set Battery Saver
            ISettings settings = Plugin<BatteryExtender>.Instance.CommandRouter.Get<ISettings>();
            BatterySaverState value = (BatterySaverState)(settings).GetValue(new SettingsName("IPowerManager.Settings.BatterySaver"));
            if (saveOldState)
            {
                // Only the charge trigger is saved, and it is saved before the comparison, so it
                // is overwritten even when no write follows.
                PersistentSettings.batterySaverState = value.BatteryChargeTrigger;
            }
            // All three fields must match to skip the write; for example, current Active=false,
            // Trigger=20, Enabled=true with a request of false, 20, true returns true at once,
            // while a request with trigger 30 writes a new state.
            if ((value.Enabled == enabled) && (value.BatteryChargeTrigger == batteryChargeTrigger) && (value.Active == active))
            {
                return true;
            }

            // A new state object is built from all three arguments rather than editing only the
            // differing field.
            value = new BatterySaverState { Active = active, BatteryChargeTrigger = batteryChargeTrigger, Enabled = enabled };

            _Logger.Debug($"{nameof(SetPersonaState)}: Setting battery saver to: Active= {active}, Enabled={enabled}, BatteryChargeTrigger= {batteryChargeTrigger}");

            //set Battery Saver
            var result = settings.SetValue(new SettingsName("IPowerManager.Settings.BatterySaver"), value);

            // A failed write returns false, though the old trigger was already saved above.
            if (result.IsSucceeded())
            {
            }
            else
            {
                _Logger.Error($"{nameof(SetPersonaState)}: Unable to set battery saver to: Active= {active}, Enabled={enabled}, BatteryChargeTrigger= {batteryChargeTrigger}");

                return false;
            }

            return true;
        }

        /// <summary>
        /// The setting is read as a bool but written as the caller's string, so the target text
        /// must be one the settings service accepts.
        /// </summary>
        public bool SetLocationState(string locationState, bool saveOldState)
        {
            ISettings settings = Plugin<BatteryExtender>.Instance.CommandRouter.Get<ISettings>();

            //Set Location State
            bool value = (bool)(settings).GetValue(new SettingsName("IPowerManager.Settings.Location"));
            // The prior bool is saved before any comparison or write, whether or not a change
            // follows.
            if (saveOldState)
            {
                PersistentSettings.locationState = value;
            }
            // Only the exact, case-sensitive text "Enabled" counts as on; for example, current
            // true with "Disabled" writes, while current false with "enabled" is treated as off
            // and writes nothing.
            if (value != (locationState == "Enabled"))
            {
                _Logger.Debug("PersonaSettings: Setting location State: " + locationState);
                if (settings.SetValue(new SettingsName("IPowerManager.Settings.Location"), locationState).IsSucceeded())
                {
                }
                else
                {
                    _Logger.Error("SetPersonaState: Unable to set Location Mode to: " + locationState);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compared as plain strings, so a difference in case alone triggers a write.
        /// </summary>
        public bool SetVideoPlayback(string videoPlaybackState, bool saveOldState)
        {
            //Set video Playback
            ISettings settings = Plugin<BatteryExtender>.Instance.CommandRouter.Get<ISettings>();
            string value = (string)(settings).GetValue(new SettingsName("IPowerManager.Settings.VideoPlaybackQuality"));
            if (saveOldState)
            {
                // A null read is saved as null; the cast of a null value to string does not throw.
                PersistentSettings.videoPlaybackState = value;
            }
            if (value != videoPlaybackState)
            {
                _Logger.Debug("PersonaSettings: Setting video Playback State: " + videoPlaybackState);
                if (settings.SetValue(new SettingsName("IPowerManager.Settings.VideoPlaybackQuality"), videoPlaybackState).IsSucceeded())
                {
                }
                else
                {
                    _Logger.Error("PersonaSettings: Unable to set SetVideoPlayback to: " + videoPlaybackState);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Follows the same read, save, compare and write steps as SetVideoPlayback, under the
        /// PlayingVideo setting name.
        /// </summary>
        public bool SetPlayingVideo(string playingVideoState, bool saveOldState)
        {
            //Set Playing Video
            ISettings settings = Plugin<BatteryExtender>.Instance.CommandRouter.Get<ISettings>();

            string value = (string)(settings).GetValue(new SettingsName("IPowerManager.Settings.PlayingVideo"));
            if (saveOldState)
            {
                PersistentSettings.playingVideoState = value;
            }
            if (value != playingVideoState)
            {
                _Logger.Debug("PersonaSettings: Setting playing Video State: " + playingVideoState);
                if (settings.SetValue(new SettingsName("IPowerManager.Settings.PlayingVideo"), playingVideoState).IsSucceeded())
                {
                }
                else
                {
                    _Logger.Error("SetPersonaState: Unable to set PlayingVideo to: " + playingVideoState);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same bool-versus-string handling as SetLocationState: only "Enabled" maps to on for the
        /// comparison, and the string itself is written.
        /// </summary>
        public bool SetBluetoothState(string blueToothState, bool saveOldState)
        {
            //Set Blue tooth State
            ISettings settings = Plugin<BatteryExtender>.Instance.CommandRouter.Get<ISettings>();

            bool value = (bool)(settings).GetValue(new SettingsName("IPowerManager.Settings.Bluetooth"));
            if (saveOldState)
            {
                PersistentSettings.blueToothState = value;
            }
            if (value != (blueToothState == "Enabled"))
            {
                _Logger.Debug("PersonaSettings: Setting blue Tooth State: " + blueToothState);
                if (settings.SetValue(new SettingsName("IPowerManager.Settings.Bluetooth"), blueToothState).IsSucceeded())
                {
                }
                else
                {
                    _Logger.Error("SetPersonaState: Unable to set Bluetooth Mode to: " + blueToothState);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same string compare-and-write steps as SetVideoPlayback, under the IntelGfxPowerPlan
        /// setting name.
        /// </summary>
        public bool SetIntelGfxPowerPlan(string intelGfxPowerPlanState, bool saveOldState)
        {
            //Set Intel Gfx Power Plan
            ISettings settings = Plugin<BatteryExtender>.Instance.CommandRouter.Get<ISettings>();

            string value = (string)(settings).GetValue(new SettingsName("IPowerManager.Settings.IntelGfxPowerPlan"));
            if (saveOldState)
            {
                PersistentSettings.intelGfxPowerPlanState = value;
            }
            if (value != intelGfxPowerPlanState)
            {
                _Logger.Debug("PersonaSettings: Setting intel Gfx Power Plan State: " + intelGfxPowerPlanState);
                if (settings.SetValue(new SettingsName("IPowerManager.Settings.IntelGfxPowerPlan"), intelGfxPowerPlanState).IsSucceeded())
                {
                }
                else
                {
                    _Logger.Error("SetPersonaState: Unable to set intelGfxPowerPlanState to: " + intelGfxPowerPlanState);
                    return false;
                }
            }
            return true;
        }
    }
}
