/*
 * Declares property reads and charging-mode changes addressed by a location byte, plus setup and
 * teardown calls; unlike IBiosBatteryInterface, its initialization returns a bool.
 */
using RalveZa.Contract.Battery;
using System.Management;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    public interface IWmiDACmdsInterface
    {
        bool
            InterfaceInitialize();

        void
            UninterfaceInitialize();

        BatteryProperties
            BatteryGetProperties(
                byte locBatt);

        bool
            BatterySetChargingMode(
                byte locBatt,
                ChargingModes NewMode,
                byte NewStartChargeLimit,
                byte NewStopChargeLimit);
    }
}
