// Stands in for System.Management.ManagementClass (WMI, Windows only): a class of the stand-in's repository or a live one.
namespace System.Management
{
    public class ManagementClass : ManagementObject
    {
        public ManagementClass(string path) : this(new ManagementScope(), new ManagementPath(path), null)
        {
        }

        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
            : base(path.NamespacePath ?? scope.NamespacePath, path.ClassName)
        {
        }

        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(Repository.GetInstances(NamespacePath, ClassName), null);
        }

        public ManagementObject CreateInstance()
        {
            return new ManagementObject(NamespacePath, ClassName);
        }
    }
}
