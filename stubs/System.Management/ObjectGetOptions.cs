// Stands in for System.Management.ObjectGetOptions (WMI, Windows only): kept as given, the repository answers at once.
namespace System.Management
{
    public class ObjectGetOptions
    {
        public object Context { get; set; }

        public TimeSpan Timeout { get; set; }

        public bool UseAmendedQualifiers { get; set; }
    }
}
