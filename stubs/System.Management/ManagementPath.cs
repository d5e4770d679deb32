// Stands in for System.Management.ManagementPath (WMI, Windows only): a class path, "Class" or "namespace:Class".
namespace System.Management
{
    public class ManagementPath
    {
        public ManagementPath(string path)
        {
            int colon = path.LastIndexOf(':');
            NamespacePath = colon < 0 ? null : ManagementScope.Normalize(path.Substring(0, colon));
            ClassName = path.Substring(colon + 1);
        }

        internal string NamespacePath { get; }

        internal string ClassName { get; }
    }
}
