using RalveZa.Contract.Battery;
using RalveZa.Diag;
using RalveZa.Global;
using RalveZa.Notify;
using RalveZa.Services;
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
