/*
 * Declares battery operations addressed by a location byte: setup and teardown, an analytics
 * availability check, raw analytics bytes, property reads and a charging-mode change.
 */
using RalveZa.Contract.Battery;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    public interface IBiosBatteryInterface
    {
        void
            Initalize();

        void
            Uninitalize();

        bool
            BatteryCheckForAnalytics(
                byte locBatt);

        byte[]
            BatteryGetAnalyticsInfo(
                byte locBatt);

        BatteryProperties
            BatteryGetProperties(
                byte locBatt);

        /// <summary>
        /// Sets the mode together with its start and stop charge limits in one call.
        /// </summary>
        bool
            BatterySetChargingMode(
                byte locBatt,
                ChargingModes NewMode,
                byte NewStartChargeLimit,
                byte NewStopChargeLimit);
    }
}
