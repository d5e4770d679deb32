// Stands in for System.ServiceProcess.ServiceController (the Service Control Manager, Windows only): GetServices lists the
// Win32 services of the SCM database, which Windows keeps in the registry under HKLM\SYSTEM\CurrentControlSet\Services
// (Mono keeps its registry in files): each subkey whose Type value is a Win32 service type (own or shared process).
using System.Collections.Generic;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        private const string SERVICES_KEY = @"SYSTEM\CurrentControlSet\Services";

        private const int SERVICE_WIN32 = 0x30;

        private ServiceController(string serviceName)
        {
            ServiceName = serviceName;
        }

        public string ServiceName { get; }

        public static ServiceController[] GetServices()
        {
            var services = new List<ServiceController>();
            using (RegistryKey servicesKey = Registry.LocalMachine.OpenSubKey(SERVICES_KEY))
            {
                foreach (string name in servicesKey?.GetSubKeyNames() ?? new string[0])
                {
                    using (RegistryKey serviceKey = servicesKey.OpenSubKey(name))
                    {
                        if (serviceKey.GetValue("Type") is int type && (type & SERVICE_WIN32) != 0)
                        {
                            services.Add(new ServiceController(name));
                        }
                    }
                }
            }

            return services.ToArray();
        }
    }
}
