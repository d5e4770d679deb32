// Stands in for System.Management.ManagementObjectSearcher (WMI, Windows only): answers a WQL SELECT over the instances
// of the class in the stand-in's repository, or the live ones for Win32_Process.
namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ManagementScope _Scope;
        private readonly ObjectQuery _Query;

        public ManagementObjectSearcher(string queryString) : this(new ManagementScope(), new ObjectQuery(queryString))
        {
        }

        public ManagementObjectSearcher(string scope, string queryString) : this(new ManagementScope(scope), new ObjectQuery(queryString))
        {
        }

        public ManagementObjectSearcher(ObjectQuery query) : this(new ManagementScope(), query)
        {
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            _Scope = scope;
            _Query = query;
        }

        public ManagementObjectCollection Get()
        {
            var query = new WqlQuery(_Query.QueryString);
            return new ManagementObjectCollection(Repository.GetInstances(_Scope.NamespacePath, query.ClassName).FindAll(query.Matches), query.PropertyNames);
        }

        public void Dispose()
        {
        }
    }
}
