using System;


namespace Torritix.Obviria.Scheduler
{
    public sealed class SchedulerEventArgs : EventArgs
    {

        public SchedulerEventArgs(IScheduledEvent scheduledEvent, DateTime scheduledFor)
        {

            ScheduledEvent = scheduledEvent;
            ScheduledFor = scheduledFor;

        }

        public IScheduledEvent ScheduledEvent { get; }

        /// <summary>
        ///     The occurrence that fell due.
        /// </summary>
        public DateTime ScheduledFor { get; }

    }

}
