/*
 * Declares a single query reporting whether the system is on AC power.
 */
namespace RalveZa.Plugin.BatteryExtender
{
    public interface ISystemPowerState
    {
        bool IsSystemOnAC();
    }
}
