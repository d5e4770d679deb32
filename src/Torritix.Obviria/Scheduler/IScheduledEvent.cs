/*
 * Read-only, cloneable description of a registered scheduled event, keyed by AppID and EventID;
 * the nullable members hold the settings that only some recurrence types use, such as a one-time
 * instant, day interval, month day or weekday.
 */
using System;

namespace Torritix.Obviria.Scheduler
{
    public interface IScheduledEvent : ICloneable
    {
        // mandatory fields
        string AppID { get; }
        EventID EventID { get; }
        RecurrenceType RecurrenceType { get; }
        TimeSpan TimeOfDay { get; }
        DateTime? ExactTime { get; }
        int? DayInterval { get; }
        int? Day { get; }
        DayOfWeek? DayOfWeek { get; }

        // optional fields just to be safe!
        DateTime CreatedTime { get; }
        DateTime? LastTriggeredTime { get; }
    }
}
