/*
 * Mutable holder of public fields: a ChargingModes value, a BatteryCapability value, and six bytes
 * for start and stop limits, allowed ranges, dead-band granularity and location.
 */
using RalveZa.Contract.Battery;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    public class BatteryProperties
    {
        public ChargingModes ChargingMode;
        public byte CurrentStartChargeLimit;
        public byte CurrentStopChargeLimit;
        public BatteryCapability ChargingCapability;
        public byte AllowStartRangeLimit;
        public byte AllowStopRangeLimit;
        public byte DeadBandGranularity;
        public byte BatteryLocation;
    }
}
