// Stands in for System.Management.ManagementScope (WMI, Windows only): a namespace of the stand-in's repository on this
// machine ("\\.\root\cimv2", "\\<this machine>\root\CIMV2", "\ROOT\WMI", "root\wmi"); other machines are not reached.
namespace System.Management
{
    public class ManagementScope
    {
        public ManagementScope() : this(@"root\cimv2")
        {
        }

        public ManagementScope(string path) : this(path, null)
        {
        }

        public ManagementScope(string path, ConnectionOptions options)
        {
            NamespacePath = Normalize(path);
        }

        internal string NamespacePath { get; }

        public void Connect()
        {
            Repository.CheckNamespace(NamespacePath);
        }

        internal static string Normalize(string path)
        {
            path = path.Replace('/', '\\');
            if (path.StartsWith(@"\\"))
            {
                int end = path.IndexOf('\\', 2);
                string server = path.Substring(2, end - 2);
                if (server != "." && !server.Equals("localhost", StringComparison.OrdinalIgnoreCase) && !server.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException($"The RPC server {server} is unavailable");
                }

                path = path.Substring(end);
            }

            return path.Trim('\\').ToLowerInvariant();
        }
    }
}
