/*
 * Declares the per-setting operations used to apply a persona: read or write the effective power
 * mode, and write battery saver, location, video, Bluetooth and graphics power plan settings, each
 * reporting success.
 */
using RalveZa.Contract.PowerManager;

namespace RalveZa.Plugin.BatteryExtender
{
    public interface ISetPersonaState
    {
        bool SetEPP(EffectivePowerMode EppOverlay);
        EffectivePowerMode GetEPP();
        bool SetBatterSaver(bool active, uint batteryChargeTrigger, bool enabled, bool saveOldState);
        bool SetLocationState(string locationState, bool saveOldState);
        bool SetVideoPlayback(string videoPlaybackState, bool saveOldState);
        bool SetPlayingVideo(string playingVideoState, bool saveOldState);
        bool SetBluetoothState(string blueToothState, bool saveOldState);
        bool SetIntelGfxPowerPlan(string intelGfxPowerPlanState, bool saveOldState);
    }
}
