namespace Torritix.Obviria.Scheduler
{
    /// <summary>
    /// Each value matches one Register method on IScheduler.
    /// </summary>
    public enum RecurrenceType
    {
        OneTimeOnly,        // One time event only
        EveryNumberOfDays,  // Trigger event at an interval of number of days
        Weekly,             // Trigger event at every certain day(s) of the week
        Monthly,            // Trigger event at every certain month(s) day
    }
}
