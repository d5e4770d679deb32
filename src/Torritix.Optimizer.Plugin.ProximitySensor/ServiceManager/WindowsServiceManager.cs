/*
 * Wraps an IWindowsServiceManager for a single Windows service, whose name comes from the
 * ServiceController that manager exposes at construction. Each method forwards
 * ServiceController.ServiceName to the matching operation and logs any exception together with the
 * plugin name. The boolean and task methods then return false or a completed false task, while the
 * status and start-mode queries rethrow.
 */
using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Helper;
using RalveZa.Plugin.ProximitySensor.Settings;
using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace RalveZa.Plugin.ProximitySensor.ServiceManager
{
    [ExcludeFromCodeCoverage]
    public class WindowsServiceManager
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(WindowsServiceManager));
        private readonly IWindowsServiceManager _WindowsServiceManager;
        /// <summary>
        /// This has a public setter, and every method reads ServiceName from it on each call, so
        /// assigning a new controller retargets all later operations.
        /// </summary>
        public ServiceController ServiceController { get; set; }

        public WindowsServiceManager(IWindowsServiceManager windowsServiceManager)
        {
            _WindowsServiceManager = windowsServiceManager;
            ServiceController = _WindowsServiceManager.Service;
        }

        public ServiceControllerStatus GetCurrentServiceStatus()
        {
            try
            {
                // A fresh controller is built from the name because a ServiceController caches
                // Status until Refresh is called. After logging, the exception is rethrown, so
                // callers must handle it.
                return new ServiceController() { ServiceName = ServiceController.ServiceName }.Status;
            }
            catch (Exception ex)
            {
                _Logger.Error($"{ProximitySensor.Instance.PluginName} - Error occurred while trying to get the current status of service.", ex);
                throw;
            }
        }


        public bool IsServiceAvailable()
        {
            try
            {
                // A false return covers both an absent service and a check that threw.
                return _WindowsServiceManager.Exists(ServiceController.ServiceName);
            }
            catch (Exception ex)
            {
                _Logger.Error($"{ProximitySensor.Instance.PluginName} - Error occurred while validating IsServiceAvailable().", ex);
                return false;
            }
        }

        public bool EnableService()
        {
            try
            {
                return _WindowsServiceManager.EnableService(ServiceController.ServiceName);
            }
            catch (Exception ex)
            {
                _Logger.Error($"{ProximitySensor.Instance.PluginName} - Error occurred while enabling the service.", ex);
                return false;
            }
        }

        public bool DisableService()
        {
            try
            {
                return _WindowsServiceManager.DisableService(ServiceController.ServiceName);
            }
            catch (Exception ex)
            {
                _Logger.Error($"{ProximitySensor.Instance.PluginName} - Error occurred while disabling the service.", ex);
                return false;
            }
        }

        public Task<bool> StartService()
        {
            try
            {
                // The catch only sees exceptions thrown before the task is returned. A failure
                // inside the task reaches whoever awaits it instead of being logged here.
                return _WindowsServiceManager.StartServiceAsync(ServiceController.ServiceName, 5);
            }
            catch (Exception ex)
            {
                _Logger.Error($"{ProximitySensor.Instance.PluginName} - Error occurred while starting the service.", ex);
                return Task.FromResult<bool>(false);
            }
        }

        public Task<bool> StopService()
        {
            try
            {
                // This follows the same split as StartService: only synchronous failures become a
                // logged, completed false task.
                return _WindowsServiceManager.StopServiceAsync(ServiceController.ServiceName, 10);
            }
            catch (Exception ex)
            {
                _Logger.Error($"{ProximitySensor.Instance.PluginName} - Error occurred while stopping the service.", ex);
                return Task.FromResult<bool>(false);
            }
        }

        public bool IsServiceDisabled()
        {
            try
            {
                // On exception this reports false, which callers cannot tell apart from a service
                // that is not disabled.
                return _WindowsServiceManager.IsServiceDisabled(ServiceController.ServiceName);
            }
            catch (Exception ex)
            {
                _Logger.Error($"{ProximitySensor.Instance.PluginName} - Error occurred while validating if the service is disabled.", ex);
                return false;
            }
        }

        public bool IsServiceRunning()
        {
            try
            {
                // As with the other checks, an exception yields false, which reads the same as a
                // service that is not running.
                return _WindowsServiceManager.IsServiceRunning(ServiceController.ServiceName);
            }
            catch (Exception ex)
            {
                _Logger.Error($"{ProximitySensor.Instance.PluginName} - Error occurred while validating IsServiceRunning().", ex);
                return false;
            }
        }
        public bool SetServiceStartMode(ServiceStartMode serviceStartMode)
        {
            try
            {
                return _WindowsServiceManager.SetServiceStartMode(ServiceController.ServiceName, serviceStartMode);
            }
            catch (Exception ex)
            {
                _Logger.Error($"{ProximitySensor.Instance.PluginName} - Error occurred while trying to set the service start type.", ex);
                return false;
            }
        }
        public ServiceStartMode GetServiceStartMode()
        {
            try
            {
                // Unlike the boolean methods, a failure here is rethrown after logging, since no
                // ServiceStartMode value signals an error.
                return _WindowsServiceManager.GetServiceStartMode(ServiceController.ServiceName);
            }
            catch (Exception ex)
            {
                _Logger.Error($"{ProximitySensor.Instance.PluginName} - Error occurred while trying to get the service start type.", ex);
                throw;
            }
        }
    }
}
