// Stands in for System.Management.EventArrivedEventHandler (WMI, Windows only).
namespace System.Management
{
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);
}
