// Stands in for System.ServiceProcess.ServiceController (the Service Control Manager, Windows only): GetServices lists the
// services of the SCM database of this machine, a file read at each call: ServiceControlManager.xml beside this assembly
// (source: stubs/ServiceControlManager/ServiceControlManager.xml), or the file that the environment variable SCM_DATABASE
// names. (The database Windows keeps under HKLM\SYSTEM\CurrentControlSet\Services cannot serve: Mono's registry keeps key
// names in lower case, and callers compare service names by case.)
// A service's Status and StartType are its attributes there (Running and Automatic when absent); Start and Stop write
// Status back to that file, and ChangeServiceConfig (advapi32's stand-in, stubs/native) writes StartType. A StartType set in
// the registry (value Start of HKLM\SYSTEM\CurrentControlSet\Services\<name>, where Windows keeps it) comes first; a
// disabled service does not start.
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        public ServiceController()
        {
        }

        public ServiceController(string serviceName)
        {
            ServiceName = serviceName;
        }

        public string ServiceName { get; set; }

        public ServiceControllerStatus Status => (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), (string)Find().Attribute("Status") ?? "Running");

        public ServiceStartMode StartType
        {
            get
            {
                object start = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\" + ServiceName, "Start", null);
                return start != null ? (ServiceStartMode)(int)start : (ServiceStartMode)Enum.Parse(typeof(ServiceStartMode), (string)Find().Attribute("StartType") ?? "Automatic");
            }
        }

        public SafeHandle ServiceHandle => new ServiceSafeHandle(Find().ElementsBeforeSelf().Count() + 1);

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

        private static string Database()
        {
            string database = Environment.GetEnvironmentVariable("SCM_DATABASE");
            return string.IsNullOrEmpty(database) ? Path.Combine(Path.GetDirectoryName(typeof(ServiceController).Assembly.Location), "ServiceControlManager.xml") : database;
        }

        private XElement Find(XDocument document = null)
        {
            return (document ?? XDocument.Load(Database())).Root.Elements("Service").FirstOrDefault(service => (string)service.Attribute("Name") == ServiceName)
                ?? throw new InvalidOperationException($"Service {ServiceName} was not found on computer '.'.");
        }

        private void SetStatus(ServiceControllerStatus status)
        {
            XDocument document = XDocument.Load(Database());
            Find(document).SetAttributeValue("Status", status);
            document.Save(Database());
        }

        private sealed class ServiceSafeHandle : SafeHandle
        {
            public ServiceSafeHandle(int index)
                : base(IntPtr.Zero, true)
            {
                SetHandle((IntPtr)index);
            }

            public override bool IsInvalid => handle == IntPtr.Zero;

            protected override bool ReleaseHandle() => true;
        }

        public static ServiceController[] GetServices()
        {
            return XDocument.Load(Database()).Root.Elements("Service")
                .Select(service => new ServiceController((string)service.Attribute("Name")))
                .ToArray();
        }
    }
}
