// Stands in for System.ServiceProcess.ServiceController (the Service Control Manager, Windows only): GetServices lists the
// services of the SCM database of this machine, a file read at each call: ServiceControlManager.xml beside this assembly
// (source: stubs/ServiceControlManager/ServiceControlManager.xml), or the file that the environment variable SCM_DATABASE
// names. (The database Windows keeps under HKLM\SYSTEM\CurrentControlSet\Services cannot serve: Mono's registry keeps key
// names in lower case, and callers compare service names by case.)
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        private ServiceController(string serviceName)
        {
            ServiceName = serviceName;
        }

        public string ServiceName { get; }

        public static ServiceController[] GetServices()
        {
            string database = Environment.GetEnvironmentVariable("SCM_DATABASE");
            if (string.IsNullOrEmpty(database))
            {
                database = Path.Combine(Path.GetDirectoryName(typeof(ServiceController).Assembly.Location), "ServiceControlManager.xml");
            }

            return XDocument.Load(database).Root.Elements("Service")
                .Select(service => new ServiceController((string)service.Attribute("Name")))
                .ToArray();
        }
    }
}
