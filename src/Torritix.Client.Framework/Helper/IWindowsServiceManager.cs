extern alias ServiceControlManager;
using System.Threading.Tasks;
using ServiceControlManager::System.ServiceProcess;

namespace Torritix.Client.Framework.Helper
{
    /// <summary>
    /// Queries and controls Windows services through the Service Control Manager.
    /// </summary>
    public interface IWindowsServiceManager
    {
        ServiceController Service { get; }

        bool Exists(string serviceName);

        bool EnableService(string serviceName);

        bool DisableService(string serviceName);

        bool IsServiceDisabled(string serviceName);

        bool IsServiceRunning(string serviceName);

        Task<bool> StartServiceAsync(string serviceName, int timeoutSeconds);

        Task<bool> StopServiceAsync(string serviceName, int timeoutSeconds);

        bool SetServiceStartMode(string serviceName, ServiceStartMode startMode);

        ServiceStartMode GetServiceStartMode(string serviceName);
    }
}
