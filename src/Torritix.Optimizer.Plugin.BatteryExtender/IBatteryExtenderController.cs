/*
 * Declares the controller contract for starting and stopping the battery extender, activating it,
 * and handling plugin scheduler timer events.
 */
using Torritix.Enterprise.Client.Framework.Scheduler;

namespace RalveZa.Plugin.BatteryExtender
{
    public interface IBatteryExtenderController
    {
        bool Start();
        bool Stop();
        void ActivateBatteryExtender();
        void SchedulerTimerExpired(object source, PluginSchedulerEventArgs e);
        bool StartBatteryExtenderController();
    }
}
