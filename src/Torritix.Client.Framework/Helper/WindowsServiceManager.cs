extern alias ServiceControlManager;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Win32;
using ServiceControlManager::System.ServiceProcess;

namespace Torritix.Client.Framework.Helper
{
    /// <summary>
    /// Windows services through the Service Control Manager; the start mode is the service's registry value Start,
    /// where the SCM keeps it.
    /// </summary>
    public class WindowsServiceManager : IWindowsServiceManager
    {
        private const string _ServicesKey = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\";
        private const uint _ServiceNoChange = 0xFFFFFFFF;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfig(SafeHandle hService, uint dwServiceType, uint dwStartType, uint dwErrorControl,
            string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies,
            string lpServiceStartName, string lpPassword, string lpDisplayName);

        public WindowsServiceManager(string serviceName)
        {
            Service = new ServiceController { ServiceName = serviceName };
        }

        public ServiceController Service { get; }

        public bool Exists(string serviceName)
        {
            return ServiceController.GetServices().Any(service => service.ServiceName == serviceName);
        }

        public bool EnableService(string serviceName)
        {
            return SetServiceStartMode(serviceName, ServiceStartMode.Manual);
        }

        public bool DisableService(string serviceName)
        {
            return SetServiceStartMode(serviceName, ServiceStartMode.Disabled);
        }

        public bool IsServiceDisabled(string serviceName)
        {
            return GetServiceStartMode(serviceName) == ServiceStartMode.Disabled;
        }

        public bool IsServiceRunning(string serviceName)
        {
            return new ServiceController { ServiceName = serviceName }.Status == ServiceControllerStatus.Running;
        }

        public Task<bool> StartServiceAsync(string serviceName, int timeoutSeconds)
        {
            return Task.Run(() =>
            {
                var service = new ServiceController { ServiceName = serviceName };
                service.Start();
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timeoutSeconds));
                return true;
            });
        }

        public Task<bool> StopServiceAsync(string serviceName, int timeoutSeconds)
        {
            return Task.Run(() =>
            {
                var service = new ServiceController { ServiceName = serviceName };
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(timeoutSeconds));
                return true;
            });
        }

        public bool SetServiceStartMode(string serviceName, ServiceStartMode startMode)
        {
            Registry.SetValue(_ServicesKey + serviceName, "Start", (int)startMode, RegistryValueKind.DWord);
            using (var handle = new ServiceController { ServiceName = serviceName }.ServiceHandle)
            {
                ChangeServiceConfig(handle, _ServiceNoChange, (uint)startMode, _ServiceNoChange, null, null, IntPtr.Zero, null, null, null, null);
            }
            return GetServiceStartMode(serviceName) == startMode;
        }

        public ServiceStartMode GetServiceStartMode(string serviceName)
        {
            return new ServiceController { ServiceName = serviceName }.StartType;
        }
    }
}
