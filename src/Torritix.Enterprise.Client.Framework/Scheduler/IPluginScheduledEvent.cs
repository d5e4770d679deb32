/*
 * Read-only view of a scheduled plugin event: its id, recurrence kind and time of day, optional
 * exact time, day interval, day or weekday, and its creation and last-trigger times.
 */
using System;
using Torritix.Obviria.Scheduler;

namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    public interface IPluginScheduledEvent
    {
        EventID EventID { get; }

        PluginRecurrenceType RecurrenceType { get; }

        TimeSpan TimeOfDay { get; }

        DateTime? ExactTime { get; }

        int? DayInterval { get; }

        int? Day { get; }

        DayOfWeek? DayOfWeek { get; }

        DateTime CreatedTime { get; }

        DateTime? LastTriggeredTime { get; }
    }
}
