using Torritix.Enterprise.Client.Framework.Hardware;
using RalveZa.Notify;
using RalveZa.Global;
using RalveZa.Diag;
using RalveZa.Services;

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
