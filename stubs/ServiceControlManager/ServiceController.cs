// Stands in for System.ServiceProcess.ServiceController (the Service Control Manager, Windows only): GetServices lists the
// services of the SCM database of this machine, a file read at each call: ServiceControlManager.xml beside this assembly
// (source: stubs/ServiceControlManager/ServiceControlManager.xml), or the file that the environment variable SCM_DATABASE
// names. (The database Windows keeps under HKLM\SYSTEM\CurrentControlSet\Services cannot serve: Mono's registry keeps key
// names in lower case, and callers compare service names by case.) A service's Status is its Status attribute (default
// Stopped), which Start and Stop change in the file; its StartType is the registry value Start of
// HKLM\SYSTEM\CurrentControlSet\Services\<name> where one is set (as sc config sets it), else its StartType attribute
// (default Manual). A disabled service does not start.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        public ServiceController()
        {
        }

        private ServiceController(string serviceName)
        {
            ServiceName = serviceName;
        }

        public string ServiceName { get; set; }

        public ServiceControllerStatus Status => (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), (string)Find(Load()).Attribute("Status") ?? "Stopped");

        public ServiceStartMode StartType
        {
            get
            {
                object start = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + ServiceName, "Start", null);
                return start != null ? (ServiceStartMode)(int)start : (ServiceStartMode)Enum.Parse(typeof(ServiceStartMode), (string)Find(Load()).Attribute("StartType") ?? "Manual");
            }
        }

        public static ServiceController[] GetServices()
        {
            return Load().Root.Elements("Service")
                .Select(service => new ServiceController((string)service.Attribute("Name")))
                .ToArray();
        }

        public void Start()
        {
            if (StartType == ServiceStartMode.Disabled)
            {
                throw new InvalidOperationException($"Cannot start service {ServiceName} on computer '.'.");
            }

            SetStatus(ServiceControllerStatus.Running);
        }

        public void Stop()
        {
            SetStatus(ServiceControllerStatus.Stopped);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= end)
                {
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                }

                Threading.Thread.Sleep(250);
            }
        }

        private void SetStatus(ServiceControllerStatus status)
        {
            XDocument database = Load();
            Find(database).SetAttributeValue("Status", status);
            database.Save(DatabasePath());
        }

        private XElement Find(XDocument database)
        {
            return database.Root.Elements("Service").FirstOrDefault(service => (string)service.Attribute("Name") == ServiceName)
                ?? throw new InvalidOperationException($"Service {ServiceName} was not found on computer '.'.");
        }

        private static XDocument Load()
        {
            return XDocument.Load(DatabasePath());
        }

        private static string DatabasePath()
        {
            string database = Environment.GetEnvironmentVariable("SCM_DATABASE");
            if (string.IsNullOrEmpty(database))
            {
                database = Path.Combine(Path.GetDirectoryName(typeof(ServiceController).Assembly.Location), "ServiceControlManager.xml");
            }

            return database;
        }
    }
}
