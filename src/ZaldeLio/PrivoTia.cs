using System;
using System.Linq;

namespace ZaldeLio
{
    /// <summary>
    /// Class to implement IPrivoTia
    /// </summary>
    internal class PrivoTia : IPrivoTia
    {
        /// <summary>
        /// Each manager is created on first access and reused for this PrivoTia. A second PrivoTia
        /// gets its own managers, though GlobalManager still shares its static flag.
        /// </summary>
        private ICategoriesManager _ICategoriesManager = null;
        private IConfigurationFileManager _IConfigurationFileManager = null;
        private IConfigurationManager _IConfigurationManager = null;
        private INetworkManager _INetworkManager = null;
        private IRulesManager _IRulesManager = null;
        private IServiceManager _IServiceManager = null;
        private ISettingsManager _ISettingsManager = null;
        private IMultiInterfaceManager _IMultiInterfaceManager = null;
        private IActivityManager _IActivityManager = null;
        private IGroupBoostManager _IGroupBoostManager = null;
        private IGlobalManager _IGlobalManager = null;

        /// <summary>
        /// Event triggered when the service is connected or disconnected from the UI connection
        /// </summary>
        public event EventHandler<ServiceConnectionStateEventArgs> ServiceConnectionChangedState;

        /// <summary>
        /// Event handler for triggered when the service is connected or disconnected from the UI connection
        /// </summary>
        /// <param name="sender">Unused</param>
        /// <param name="connectionStateEventArgs">Passed in state when the service is connected or disconnected from the UI connection</param>
        /// <remarks>Logic: pass in from BWCServiceController.ServiceConnectionChangedState to our user</remarks>
        private void BWCServiceController_ServiceConnectionChangedState(object sender, ServiceConnectionStateEventArgs connectionStateEventArgs)
        {
            // The null check avoids invoking the event when no one has subscribed.
            if (ServiceConnectionChangedState != null)
            {
                // The sender is forwarded as null, not as this instance, so handlers cannot tell
                // which PrivoTia raised it.
                ServiceConnectionChangedState(null, connectionStateEventArgs);
            }
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        internal PrivoTia()
        {
            // Subscribes to a static event, which holds a reference to this instance for as long
            // as the handler stays attached. Each instance forwards every change.
            BWCServiceController.ServiceConnectionChangedState += BWCServiceController_ServiceConnectionChangedState;
        }

        #region IPrivoTia

        /// <summary>
        /// Gets the ICategoriesManager
        /// </summary>
        /// <remarks>Used to get the ICategoriesManager</remarks>
        /// <remarks>Used to get, add and delete categories</remarks>
        public ICategoriesManager CategoriesManager
        {
            get
            {
                // Lazy creation: the manager is constructed on first read and the same instance is
                // returned afterwards.
                if (_ICategoriesManager == null)
                {
                    _ICategoriesManager = new CategoriesManager();
                }
                return _ICategoriesManager;
            }
        }

        /// <summary>
        /// Gets the IConfigurationFileManager
        /// </summary>
        /// <remarks>Used to get the IConfigurationFileManager</remarks>
        /// <remarks>Used to be able to read and write a file, getting the file done first with the file request api</remarks>
        public IConfigurationFileManager ConfigurationFileManager
        {
            get
            {
                if (_IConfigurationFileManager == null)
                {
                    _IConfigurationFileManager = new ConfigurationFileManager();
                }
                return _IConfigurationFileManager;
            }
        }

        /// <summary>
        /// Gets the IConfigurationManager
        /// </summary>
        /// <remarks>Used to get the IConfigurationManager</remarks>
        /// <remarks>Used to get and set configuration settings</remarks>
        public IConfigurationManager ConfigurationManager
        {
            get
            {
                if (_IConfigurationManager == null)
                {
                    _IConfigurationManager = new ConfigurationManager();
                }
                return _IConfigurationManager;
            }
        }

        /// <summary>
        /// Gets the INetworkManager
        /// </summary>
        /// <remarks>Used to get the INetworkManager</remarks>
        /// <remarks>Used to get the network info of currently connected networks</remarks>
        public INetworkManager NetworkManager
        {
            get
            {
                if (_INetworkManager == null)
                {
                    _INetworkManager = new NetworkManager();
                }
                return _INetworkManager;
            }
        }

        /// <summary>
        /// Gets the IRulesManager
        /// </summary>
        /// <remarks>Used to get the IRulesManager</remarks>
        /// <remarks>Used to get, add and delete rules</remarks>
        public IRulesManager RulesManager
        {
            get
            {
                if (_IRulesManager == null)
                {
                    _IRulesManager = new RulesManager();
                }
                return _IRulesManager;
            }
        }

        /// <summary>
        /// Gets the IServiceManager
        /// </summary>
        /// <remarks>Used to get the IServiceManager</remarks>
        /// <remarks>Used to get the services currently running</remarks>
        public IServiceManager ServiceManager
        {
            get
            {
                if (_IServiceManager == null)
                {
                    _IServiceManager = new ServiceManager();
                }
                return _IServiceManager;
            }
        }

        /// <summary>
        /// Gets the ISettingsManager
        /// </summary>
        /// <remarks>Used to get the ISettingsManager</remarks>
        /// <remarks>Used to get KillerAdvancedBandwidthControl's settings</remarks>
        /// <remarks>Used to set KillerAdvancedBandwidthControl's settings</remarks>
        public ISettingsManager SettingsManager
        {
            get
            {
                if (_ISettingsManager == null)
                {
                    _ISettingsManager = new SettingsManager();
                }
                return _ISettingsManager;
            }
        }

        /// <summary>
        /// Gets the IMultiInterfaceManager
        /// </summary>
        /// <remarks>Used to get the IMultiInterfaceManager</remarks>
        /// <remarks>Used to get, set and modify MultiInterface priorities</remarks>
        public IMultiInterfaceManager MultiInterfaceManager
        {
            get
            {
                if (_IMultiInterfaceManager == null)
                {
                    _IMultiInterfaceManager = new MultiInterfaceManager();
                }
                return _IMultiInterfaceManager;
            }
        }

        /// <summary>
        /// Gets the IActivityManager
        /// </summary>
        /// <remarks>Used to get the IActivityManager</remarks>
        /// <remarks>Used to get the processes currently running</remarks>
        public IActivityManager ActivityManager
        {
            get
            {
                if (_IActivityManager == null)
                {
                    _IActivityManager = new ActivityManager();
                }
                return _IActivityManager;
            }
        }

        /// <summary>
        /// Gets the IGroupBoostManager
        /// </summary>
        ///  <remarks>Used to get the IGroupBoostManager</remarks>
        public IGroupBoostManager GroupBoostManager
        {
            get
            {
                if (_IGroupBoostManager == null)
                {
                    _IGroupBoostManager = new GroupBoostManager();
                }
                return _IGroupBoostManager;
            }
        }

        /// <summary>
        /// Gets the IGlobalManager
        /// </summary>
        public IGlobalManager GlobalManager
        {
            get
            {
                if (_IGlobalManager == null)
                {
                    _IGlobalManager = new GlobalManager();
                }
                return _IGlobalManager;
            }
        }
        /// <summary>
        /// Gets the version of the service (calls BWCServiceController.GetVersion)
        /// </summary>
        /// <param name="iVersionMajor">Returns the version major of the service</param>
        /// <param name="iVersionMinor">Returns the version minor of the service</param>
        /// <returns>true if able to get the version major and version minor, otherwise false</returns>
        public bool GetVersion(out int iVersionMajor, out int iVersionMinor)
        {
            // Unlike the other controller calls here, this one takes no trailing flag.
            return BWCServiceController.GetVersion(out iVersionMajor, out iVersionMinor);
        }

        /// <summary>
        /// Initializes the BandwidthControlService (calls BWCServiceController.Initialize)
        /// </summary>
        /// <returns>true if able to initialize, otherwise false</returns>
        public bool Initialize()
        {
            // Construction does not call this; callers must invoke it themselves.
            return BWCServiceController.Initialize();
        }

        /// <summary>
        /// Shutdown the BandwidthControlService (calls BWCServiceController.Shutdown)
        /// </summary>
        public void Shutdown()
        {
            // The connection event subscription made in the constructor is not removed here.
            BWCServiceController.Shutdown();
        }

        /// <summary>
        /// Indicates if the user is connected to the service (calls BWCServiceController.ServiceConnected)
        /// </summary>
        /// <returns>true if connected to the service, otherwise false</returns>
        public bool ServiceConnected()
        {
            // Reports the controller's current connection state.
            return BWCServiceController.ServiceConnected();
        }

        /// <summary>
        /// Indicates if the user's service version is the same as the service (calls BWCServiceController.ServiceVersionMismatch)
        /// </summary>
        /// <returns>true if not the same, otherwise false</returns>
        public bool ServiceVersionMismatch()
        {
            // true means a mismatch, so false is the expected healthy result.
            return BWCServiceController.ServiceVersionMismatch();
        }
        #endregion

    }
}
