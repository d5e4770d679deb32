
/*
 * Declares per-location battery analytics access, returning the data through an out parameter
 * while the bool return carries the call's outcome.
 */
using System.Management;

namespace RalveZa.Plugin.Battery.BiosInterface
{
    public interface IWMIDiagsInterface
    {
        bool
            DiagsBiosInterfaceInitialize();

        void
            DiagsBiosIntefaceUninitialize();

        bool
            BatteryCheckForAnalytics(byte locBatt);

        bool
            BatteryGetAnalyticsInfo(
                byte locBatt,
                out byte[] BMUData);
    }
}
