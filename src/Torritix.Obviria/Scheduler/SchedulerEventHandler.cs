/*
 * Signature for handlers of the scheduler's EventExpired notification, receiving
 * SchedulerEventArgs.
 */
namespace Torritix.Obviria.Scheduler
{
    public delegate void SchedulerEventHandler(object source, SchedulerEventArgs e);
}
