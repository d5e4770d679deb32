/*
 * Plugin-side event arguments that wrap the scheduler's SchedulerEventArgs. ScheduledFor passes
 * through, while ScheduledEvent builds a new wrapper on each read, so two reads return different
 * objects.
 */
using System;
using Torritix.Obviria.Scheduler;

namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    public sealed class PluginSchedulerEventArgs : EventArgs
    {
        private readonly SchedulerEventArgs _Args;

        public IPluginScheduledEvent ScheduledEvent
        {
            get
            {
                return new PluginScheduledEvent(_Args.ScheduledEvent);
            }
        }

        public DateTime ScheduledFor
        {
            get
            {
                return _Args.ScheduledFor;
            }
        }

        internal PluginSchedulerEventArgs(SchedulerEventArgs args)
        {
            _Args = args;
        }
    }
}
