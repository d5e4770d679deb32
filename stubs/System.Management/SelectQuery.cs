// Stands in for System.Management.SelectQuery (WMI, Windows only): a WQL SELECT, given whole or as a class name.
namespace System.Management
{
    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string queryOrClassName) : base(FromClassOrQuery(queryOrClassName))
        {
        }
    }
}
