// Stands in for System.Management.WqlEventQuery (WMI, Windows only): a WQL event query, given whole or as an event class name.
namespace System.Management
{
    public class WqlEventQuery : ObjectQuery
    {
        public WqlEventQuery(string queryOrEventClassName) : base(FromClassOrQuery(queryOrEventClassName))
        {
        }
    }
}
