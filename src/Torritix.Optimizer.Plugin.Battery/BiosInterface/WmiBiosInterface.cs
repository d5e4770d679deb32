/*
 * Declares battery operations that take no location argument: an initialization that reports
 * success, teardown, reads of the charging mode and properties, the location and EPPID strings,
 * analytics queries, and a charging-mode change.
 */
using RalveZa.Contract.Battery;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    public interface IBiosInterface
    {
        bool                                                                        // True=success; false=failure
            Initialize();                               
                                            
        void
            Uninitalize();

        ChargingModes
            GetChargingMode();

        BatteryProperties
            GetProperties();

        string
            Location();

        string
            BatteryEPPID();

        bool
            BatteryCheckForAnalytics();
        byte[]
            BatteryGetAnalyticsInfo();

        /// <summary>
        /// Sets the new mode together with its start and stop charge limits in one call.
        /// </summary>
        bool                                                                        // True=success; false=failure
            SetChargingMode(
                ChargingModes NewMode,
                byte NewStartChargeLimit,
                byte NewStopChargeLimit);
    }
}
