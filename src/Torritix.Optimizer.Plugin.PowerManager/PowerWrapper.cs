using Torritix.Obviria.Logger;
using RalveZa.Contract.PowerManager;
using System;
using System.Threading.Tasks;

namespace RalveZa.Plugin.PowerManager
{
    /// <summary>
    /// The settings side of <see cref="Power.Power"/>: battery saver, video and Intel graphics power values, EPP overlay.
    /// </summary>
    internal sealed class PowerWrapper
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PowerWrapper));

        private readonly Power.Power _Power = new Power.Power();

        /// <summary>
        /// Gets the battery saver state: enabled while a charge trigger is set, active while Windows runs it.
        /// </summary>
        public object GetState()
        {
            var active = _Power.GetCurrentBatterySaverMode(out uint batteryChargeTrigger);
            return new BatterySaverState
            {
                Enabled = batteryChargeTrigger != 0,
                Active = active,
                BatteryChargeTrigger = batteryChargeTrigger
            };
        }

        /// <summary>
        /// Sets the battery saver charge trigger, or turns the trigger off.
        /// </summary>
        public void SetState(BatterySaverState state)
        {
            var done = state.Enabled
                ? _Power.EnableBatterySaverMode((int)state.BatteryChargeTrigger)
                : _Power.DisableBatterySaverMode();
            Check(done, "battery saver");
        }

        public object GetPlayingVideo()
        {
            return Read(() => _Power.GetCurrentPlayingVideo().ToString());
        }

        public void SetPlayingVideo(object value)
        {
            Check(_Power.SetCurrentPlayingVideo(Parse<Power.Power.PlayingVideo>(value)), "playing video");
        }

        public object GetVideoPlaybackQuality()
        {
            var quality = _Power.GetCurrentVideoPlaybackQuality();
            return quality == Power.Power.VideoPlaybackQuality.Unknown ? string.Empty : quality.ToString();
        }

        public void SetVideoPlaybackQuality(object value)
        {
            Check(_Power.SetCurrentVideoPlaybackQuality(Parse<Power.Power.VideoPlaybackQuality>(value)), "video playback quality");
        }

        public object GetIntelGfxPowerPlan()
        {
            return Read(() => _Power.GetCurrentIntelGfxPowerPlan().ToString());
        }

        public void SetIntelGfxPowerPlan(object value)
        {
            Check(_Power.SetCurrentIntelGfxPowerPlan(Parse<Power.Power.IntelGfxPowerPlan>(value)), "Intel graphics power plan");
        }

        public void SetEPP(EffectivePowerMode overlay)
        {
            Check(_Power.SetEPP(overlay), "EPP " + overlay);
        }

        public Task<EffectivePowerMode> GetEPP()
        {
            return _Power.GetEPP();
        }

        private static string Read(Func<string> read)
        {
            try
            {
                return read();
            }
            catch (Exception ex)
            {
                _Logger.Error("Unable to read the power setting", ex);
                return string.Empty;
            }
        }

        private static T Parse<T>(object value)
        {
            return (T)Enum.Parse(typeof(T), value.ToString());
        }

        private static void Check(bool done, string what)
        {
            if (!done)
            {
                throw new InvalidOperationException("Unable to set the " + what);
            }
        }
    }
}
