// Stands in for System.Management.InvokeMethodOptions (WMI, Windows only): kept as given, methods run at once.
namespace System.Management
{
    public class InvokeMethodOptions
    {
        public object Context { get; set; }

        public TimeSpan Timeout { get; set; }
    }
}
