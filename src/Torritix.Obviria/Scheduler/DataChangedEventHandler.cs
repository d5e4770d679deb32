/*
 * Signature for handlers of scheduler and event-store data-change notifications.
 */
namespace Torritix.Obviria.Scheduler
{
    public delegate void DataChangedEventHandler(object source, DataChangedEventArgs e);
}
