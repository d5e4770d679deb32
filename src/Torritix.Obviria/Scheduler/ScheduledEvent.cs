using System;


namespace Torritix.Obviria.Scheduler
{
    /// <summary>
    ///     One registration of the <see cref="Scheduler" />.
    /// </summary>
    internal sealed class ScheduledEvent : IScheduledEvent
    {

        public string AppID { get; set; }
        public EventID EventID { get; set; }
        public RecurrenceType RecurrenceType { get; set; }
        public TimeSpan TimeOfDay { get; set; }
        public DateTime? ExactTime { get; set; }
        public int? DayInterval { get; set; }
        public int? Day { get; set; }
        public DayOfWeek? DayOfWeek { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime? LastTriggeredTime { get; set; }

        public object Clone()
        {

            return MemberwiseClone();

        }

        /// <summary>
        ///     The first occurrence after the last trigger (after the registration if never triggered); null when none is left.
        /// </summary>
        public DateTime? GetNextOccurrence()
        {

            DateTime after = LastTriggeredTime ?? CreatedTime;

            switch (RecurrenceType)
            {
                case RecurrenceType.OneTimeOnly:
                    return LastTriggeredTime >= ExactTime ? null : ExactTime;

                case RecurrenceType.EveryNumberOfDays:
                {
                    // every DayInterval days counted from the day of the registration
                    TimeSpan interval = TimeSpan.FromDays(DayInterval.GetValueOrDefault(1));
                    DateTime next = CreatedTime.Date + interval + TimeOfDay;

                    if (next <= after)
                    {
                        next += TimeSpan.FromTicks(((after - next).Ticks / interval.Ticks + 1) * interval.Ticks);
                    }

                    return next;
                }

                case RecurrenceType.Weekly:
                {
                    DateTime next = after.Date + TimeOfDay;
                    next = next.AddDays(((int)DayOfWeek.GetValueOrDefault() - (int)next.DayOfWeek + 7) % 7);

                    return next <= after ? next.AddDays(7) : next;
                }

                case RecurrenceType.Monthly:
                {
                    DateTime next = new DateTime(after.Year, after.Month, Day.GetValueOrDefault(1)) + TimeOfDay;

                    return next <= after ? next.AddMonths(1) : next;
                }

                default:
                    return null;
            }

        }

    }

}
