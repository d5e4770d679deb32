// Stands in for System.Management.EventArrivedEventArgs (WMI, Windows only): carries the event instance a watcher delivers.
namespace System.Management
{
    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        public ManagementBaseObject NewEvent { get; }
    }
}
