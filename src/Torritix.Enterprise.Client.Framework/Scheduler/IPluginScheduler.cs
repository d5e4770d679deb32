/*
 * Contract for a per-plugin scheduler. Callers register events by integer id as monthly, weekly,
 * every-n-days or one-time, remove them by id and list them. Expiry and data changes arrive
 * through the two events. It is IDisposable, so its owner releases it when done.
 */
using System;
using System.Collections.Generic;

namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    public delegate void PluginSchedulerEventHandler(object source, PluginSchedulerEventArgs e);
    public delegate void PluginDataChangedEventHandler(object source, PluginDataChangedEventArgs e);
    public interface IPluginScheduler : IDisposable
    {
        event PluginSchedulerEventHandler EventExpired;

        event PluginDataChangedEventHandler EventDataChanged;

        IPluginScheduledEvent RegisterMonthlyEvent(int eventID, int day, TimeSpan time);

        IPluginScheduledEvent RegisterWeeklyEvent(int eventID, DayOfWeek dayOfWeek, TimeSpan time);

        IPluginScheduledEvent RegisterEveryNumberOfDaysEvent(int eventID, int dayInterval, TimeSpan time);

        IPluginScheduledEvent RegisterOneTimeEvent(int eventID, DateTime time);

        bool UnregisterEvent(int eventID);

        IReadOnlyList<IPluginScheduledEvent> GetEvents();
    }
}
