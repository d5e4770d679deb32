/*
 * Reads and changes Windows power settings: the effective power mode overlay, the battery saver
 * threshold, and the DC values of the video playback, playing-video and Intel graphics settings.
 * Setting the overlay turns a mode into an overlay GUID and applies it. Reading the overlay
 * registers a notification callback, waits, unregisters and returns the mode that the callback
 * last stored in a shared field. Each of the other settings has its own PowerDcValueApi for one
 * subgroup/setting pair. Several calls report failure as false or an Unknown/Invalid value.
 */
using Torritix.Obviria.Logger;
using System;
using System.Threading.Tasks;
using RalveZa.Contract.PowerManager;

namespace RalveZa.Plugin.PowerManager.Power
{
    public class Power
    {
        /// <summary>
        /// The Unknown value comes back only when reading the setting throws.
        /// </summary>
        public enum VideoPlaybackQuality
        {
            Unknown = -1,
            PowerSavingBias = 0,
            PerformanceBias = 1
        }

        public enum PlayingVideo
        {
            Unknown = -1,
            OptimizeVideoQuality = 0,
            Balanced = 1,
            OptimizePowerSavings = 2
        }

        public enum IntelGfxPowerPlan
        {
            Unknown = -1,
            OptimizeBattery = 0,
            Balanced = 1,
            OptimizePerformance = 2
        }

        public delegate uint GetEPPFunc(WindowsDefns.EFFECTIVE_POWER_MODE_CALLBACK cb, out IntPtr obj2);

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PowerManager));

        /// <summary>
        /// Task.Delay treats this value as milliseconds, so GetEPP waits one second.
        /// </summary>
        private readonly int _WaitTimeSec = 1000;

        private readonly Func<Guid, uint> _SetEPP =
            (guid) => WindowsDefns.PowerSetActiveOverlayScheme(ref guid);

        private GetEPPFunc _GetEPP =
            (WindowsDefns.EFFECTIVE_POWER_MODE_CALLBACK cb, out IntPtr registrationHandle) =>
            WindowsDefns.PowerRegisterForEffectivePowerModeNotifications(1, cb, IntPtr.Zero, out registrationHandle);

        private readonly Func<IntPtr, uint> _UnregisterHandler = WindowsDefns.PowerUnregisterFromEffectivePowerModeNotifications;
        /// <summary>
        /// Written by PowerOverlyCallback and read by GetEPP after its wait. Nothing resets it
        /// between calls, so a value from an earlier call stays until a callback overwrites it.
        /// </summary>
        private EffectivePowerMode _PowerOverlay;

        private readonly Func<WindowsDefns.SYSTEM_POWER_STATUS, bool> _GetSystemPowerStatus = (status) =>
            WindowsDefns.GetSystemPowerStatus(status);

        private IPowerDcValueApi _BatterySaverModeApi = new PowerDcValueApi(
            WindowsDefns.GUID_ENERGY_SAVER_SUBGROUP,
            WindowsDefns.GUID_ENERGY_SAVER_BATTERY_THRESHOLD);

        private IPowerDcValueApi _CurrentVideoPlaybackQualityApi = new PowerDcValueApi(
             WindowsDefns.GUID_MEDIA_SETTING_SUBGROUP,
             WindowsDefns.GUID_MEDIA_SETTING_VIDEO_PLAYBACK);

        private IPowerDcValueApi _CurrentPlayingVideoApi = new PowerDcValueApi(
             WindowsDefns.GUID_MEDIA_SETTING_SUBGROUP,
             WindowsDefns.GUID_MEDIA_SETTING_PLAY_VIDEO);

        private IPowerDcValueApi _IntelGfxPowerPlanApi = new PowerDcValueApi(
            WindowsDefns.GUID_INTEL_GFX_SUBGROUP,
            WindowsDefns.GUID_INTEL_GFX_SETTING_POWERPLAN);

        /// <summary>
        /// Only these four modes call the overlay API. Any other value, Invalid included, returns
        /// false and changes nothing.
        /// </summary>
        public bool SetEPP(EffectivePowerMode overlay)
        {
            switch (overlay)
            {
                case EffectivePowerMode.BestBatteryLife:
                    return SetEPP_Overlay(WindowsDefns.GUID_BESTBATTERYOVERLAY);
                case EffectivePowerMode.BetterPerformance:
                    return SetEPP_Overlay(WindowsDefns.GUID_BETTERPERFORMOVERLAY);
                case EffectivePowerMode.BetterBattery:
                    return SetEPP_Overlay(WindowsDefns.GUID_BETTERBATTERYOVERLAY);
                case EffectivePowerMode.BestPerformance:
                    return SetEPP_Overlay(WindowsDefns.GUID_BESTPERFORMOVERLAY);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Registers the callback, waits for it to store a mode, then unregisters. If the callback
        /// has not run by then, the returned value is whatever the field already held. Registration
        /// failure returns Invalid without waiting.
        /// </summary>
        public async Task<EffectivePowerMode> GetEPP()
        {
            var callbackFunc = new WindowsDefns.EFFECTIVE_POWER_MODE_CALLBACK(PowerOverlyCallback);
            var status = _GetEPP(callbackFunc, out var handler);
            if (status != 0)
            {
                _Logger.Error(
                    "GetEPP: Failed to set power overlay callback " + status);
                return EffectivePowerMode.Invalid;
            }
            await Task.Delay(_WaitTimeSec);
            // The unregister status is not checked, so a failure here leaves the result unchanged.
            _UnregisterHandler(handler);
            return this._PowerOverlay;
        }

        /// <summary>
        /// Runs as the native notification callback. Context is ignored.
        /// </summary>
        public void PowerOverlyCallback(EffectivePowerMode Mode, IntPtr Context)
        {
            this._PowerOverlay = Mode;
        }

        private bool SetEPP_Overlay(Guid overlayGuid)
        {
            var status = _SetEPP(overlayGuid);
            // Any nonzero status is treated as failure and logged together with its code.
            if ((uint) status != 0)
            {
                _Logger.Error("DisableBatterySaverMode: PowerSetActiveScheme failed: " + status);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when SystemStatusFlag equals 1. The threshold is read only after the
        /// power status call succeeds, so on failure BatteryChargeTrigger stays 0.
        /// </summary>
        public bool GetCurrentBatterySaverMode(out uint BatteryChargeTrigger)
        {
            var systemStatusFlag = new WindowsDefns.SYSTEM_POWER_STATUS();
            BatteryChargeTrigger = 0;
            if (!_GetSystemPowerStatus(systemStatusFlag))
            {
                _Logger.Error("Failed to get system power status");
                return false;
            }

            BatteryChargeTrigger = _BatterySaverModeApi.ReadValue();

            if (systemStatusFlag.SystemStatusFlag == 1)
                return true;
            return false;
        }

        public bool DisableBatterySaverMode()
        {
            // A threshold of 0 is the value written to turn battery saver off.
            return _BatterySaverModeApi.SetValue(Convert.ToUInt32(0));
        }

        public bool EnableBatterySaverMode(int BatteryPercentage)
        {
            // A negative percentage makes Convert.ToUInt32 throw OverflowException before anything
            // is written.
            return _BatterySaverModeApi.SetValue(Convert.ToUInt32(BatteryPercentage));
        }

        public VideoPlaybackQuality GetCurrentVideoPlaybackQuality()
        {
            try
            {
                // Only 0 maps to PowerSavingBias. Any other value, for example 2, maps to
                // PerformanceBias.
                if (_CurrentVideoPlaybackQualityApi.ReadValue() == 0)
                {
                    return VideoPlaybackQuality.PowerSavingBias;
                }
                else
                {
                    return VideoPlaybackQuality.PerformanceBias;
                }
            }
            catch (Exception)
            {
                return VideoPlaybackQuality.Unknown;
            }
        }

        public bool SetCurrentVideoPlaybackQuality(VideoPlaybackQuality Val)
        {
            // Passing Unknown (-1) makes Convert.ToUInt32 throw OverflowException, because -1 is
            // outside the uint range.
            return _CurrentVideoPlaybackQualityApi.SetValue(Convert.ToUInt32(Val));
        }

        public PlayingVideo GetCurrentPlayingVideo()
        {
            // There is no try here, so an exception from ReadValue reaches the caller.
            var value = _CurrentPlayingVideoApi.ReadValue();
            if (value == 0)
                return PlayingVideo.OptimizeVideoQuality;
            if (value == 1)
                return PlayingVideo.Balanced;
            // Any value other than 0 or 1, for example 5, falls through to OptimizePowerSavings.
            // Unknown is never returned.
            return PlayingVideo.OptimizePowerSavings;
        }

        public bool SetCurrentPlayingVideo(PlayingVideo Val)
        {
            // The enum's integer value is written as is, so Unknown (-1) throws OverflowException
            // in the conversion.
            return _CurrentPlayingVideoApi.SetValue(Convert.ToUInt32(Val));
        }

        public IntelGfxPowerPlan GetCurrentIntelGfxPowerPlan()
        {
            var value = _IntelGfxPowerPlanApi.ReadValue();
            if (value == 0)
                return IntelGfxPowerPlan.OptimizeBattery;
            if (value == 1)
                return IntelGfxPowerPlan.Balanced;
            // Every value above 1 maps to OptimizePerformance, and read exceptions are not caught.
            return IntelGfxPowerPlan.OptimizePerformance;
        }

        public bool SetCurrentIntelGfxPowerPlan(IntelGfxPowerPlan Val)
        {
            // As with the other setters, Unknown (-1) throws in Convert.ToUInt32 instead of being
            // written.
            return _IntelGfxPowerPlanApi.SetValue(Convert.ToUInt32(Val));
        }
    }
}
