// Stands in for System.Windows.Forms.BatteryChargeStatus: the battery flags of kernel32's SYSTEM_POWER_STATUS.
namespace System.Windows.Forms
{
    [Flags]
    public enum BatteryChargeStatus
    {
        High = 1,
        Low = 2,
        Critical = 4,
        Charging = 8,
        NoSystemBattery = 128,
        Unknown = 255
    }
}
