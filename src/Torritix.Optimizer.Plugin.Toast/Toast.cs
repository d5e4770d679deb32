/*
 * Validates incoming toasts, queues them in memory and then launches the UI app through a URI so
 * it can fetch the queue. Add checks the global notification switch (with a privacy-name exception
 * set), the disabled friendly-name and contract lists and the UI package state before queuing.
 * Disable, enable and reboot-toast bookkeeping goes through a metadata store, and every access to
 * it takes a lock on that store. ActionTriggered turns user clicks into telemetry, then dispatches
 * reboot and generic actions to a handler dictionary and any other action to the owning contract
 * through the command router. OnActivate must run before any launch, because it creates the mutex
 * that serializes the background launch tasks. OnStart clears toasts recorded before a restart and
 * then saves the persistent settings.
 */
namespace Torritix.Enterprise.Client.Framework.Plugin.Toast
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Timers;
    using System.Xml;
    using System.Xml.Serialization;
    using Torritix.Obviria.Logger;
    using Torritix.Enterprise.Client.Framework.Settings;
    using RalveZa.Contract;
    using RalveZa.Contract.Telemetry;
    using RalveZa.Contract.Toast;
    using RalveZa.Contract.ClientAnnunciator;
    using LorveVan;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Threading;
    using Torritix.Obviria.Configuration;
    using Torritix.Obviria.Configuration.Storage;
    using Torritix.Obviria.Configuration.Selector;
    using Torritix.Enterprise.Client.Framework;
    using System.Runtime.InteropServices;
    using System.Linq;
    using System.Security.Principal;
    using System.Globalization;
    using System.Management;
    using Torritix.Enterprise.Client.Framework.Plugin.Toast.Settings;

    /// <summary>
    /// Publish toast events with the DO UI app, based on the Toast contract.
    /// </summary>
    [PluginInfo(Name = "Toast", Version = "1.0", Id = "2EFF626B-FC2F-4940-A9A9-9890920E22A4", Description = "Toast Plugin.")]
    public sealed class Toast : Plugin<Toast>, IToast
    {
        #region Constructors

        /// <summary>
        /// Passes the agent to the base plugin; the remaining state comes from field initializers
        /// and from OnActivate.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public Toast(Torritix.Client.Framework.Agent.IAgent agent) : base(agent)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Add application launch protocol to the queue to be launched.
        /// </summary>
        /// <param name="protocol">Application Launch protocol.</param>
        /// <returns>Return true if the application launch protocol is added to the queue successfully.</returns>
        private bool CallBridgeApp( string protocol )
        {
            // Accepts only the UI app's URI scheme followed by letters and slashes, so
            // LaunchUiToFetchToasts with path toasthandler/notify/default passes, while a protocol
            // containing digits, spaces, dots or ampersands is rejected before it reaches cmd.
            if ( Regex.Match( protocol, "^ralveza\\.ui://[A-Za-z/]*$" ) .Success == false )
            {
                _Logger.Error("CallBridgeApp: launch protocol must be initialed with RalveZa UI protocol");
                return false;
            }

            // Prepare the process to run
            string appPath = Environment.SystemDirectory + "\\cmd.exe";
            // cmd /c start passes the URI to the shell, which opens the handler registered for
            // that protocol.
            string arguments = "/c start " + protocol;

            // The launch runs in the background, so the true returned below only means the launch
            // was scheduled, not that the UI opened.
            Task.Run(() =>
            {
                // Waits up to 10 seconds for the mutex so at most one launch loop runs at a time;
                // if the wait times out, this task ends without launching anything.
                if ( _CallBridgeAppMutex.WaitOne( 10000 ) )
                {
                    // With a retry count of 2, the loop launches, sleeps 10 seconds and launches
                    // again, each time only while toasts are still queued, so a queue the UI
                    // emptied in between skips the second launch.
                    for ( int retryCount = 0; retryCount < _CallBridgeAppRetryCount; ++ retryCount )
                    {
                        if ( _ToastManager.GetCount() > 0)
                        {
                            _LaunchProcess( appPath, arguments, true );
                        }
                        if (retryCount < _CallBridgeAppRetryCount - 1)
                        {
                            Thread.Sleep(10000);
                        }
                    }
                    // Released on the same thread that acquired it, which Mutex requires;
                    // everything in between runs synchronously on that thread.
                    _CallBridgeAppMutex.ReleaseMutex();
                }
            });

            return true;
        }

        /// <summary>
        /// Saves local persistent settings to file.
        /// </summary>
        private void SaveSettingsFile()
        {
            // Any failure is swallowed without logging, so OnStart carries on even if the settings
            // file cannot be set up.
            try
            {
                // Resolves Toast.cfg through _GetLocalPathName, which maps a file name to a local
                // application data path.
                string path = _GetLocalPathName(@"Toast.cfg");
                XmlFileStorage xfs = new XmlFileStorage(path);

                // The same XML file store is the only entry in the selector, so it serves both
                // reads and writes.
                FirstReadLastWriteSelector selector = new FirstReadLastWriteSelector(new ConfigStorage[] { xfs });

                // Configures the PersistentSetting type, which holds GlobalNotification, against
                // the Toast.cfg selector.
                Torritix.Obviria.Configuration.ConfigManager.Configure(typeof(PersistentSetting), selector, true);
                _Logger.Debug("Saved persistent settings file.");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Windows shutdown entry point; the RestartNow handler calls it with an empty machine
        /// name, an empty message, a zero timeout, no forced closing of apps and reboot after
        /// shutdown.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "InitiateSystemShutdown", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool InitiateSystemShutdown(string lpMachineName, string lpMessage, uint dwTimeout, bool bForceAppsClosed, bool bRebootAfterShutdown);
        #endregion

        #region Internal Properties

        /// <summary>
        /// Registers a single settings handler: a proxy handler built from this plugin's
        /// ProxySettings, with null as its second argument.
        /// </summary>
        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[] {
                new ProxySettingsHandler(Torritix.Enterprise.Client.Framework.Plugin.Toast.Settings.ProxySettings.
                CreateProxySettings(this), null)
               };
        }

        #endregion

        #region Fields

        // Restricts UI launching to one task at a time.
        private Mutex _CallBridgeAppMutex;

        /// <summary>
        /// Queues a new toast model built from a fresh id, the given friendly name, an empty
        /// contract and true, then launches the UI to fetch it; OnStart calls this for each
        /// reboot-toast name left from an earlier session. It returns LaunchningUI when the toast
        /// is queued and the launch is scheduled, FIDA when the package reports that state, and
        /// Failed otherwise, including after a logged exception.
        /// </summary>
        public ToastAddRemoveResult RemoveToastFromActionCenterByFriendlyName(string friendlyName)
        {
            try
            {
                // Unlike Add, the FIDA state returns here before anything is queued.
                AppLaunchStatus appLaunchStatus = _UIPackageChecker(_PackageFamilyName);
                switch (appLaunchStatus)
                {
                    case AppLaunchStatus.OkToLanuch:
                        bool addedToQueue = _ToastManager.Add(new ToastNotificationModel(
                                              Guid.NewGuid(), friendlyName,
                                              string.Empty, true));
                        // Queuing fails only for a duplicate or empty id, and the new Guid makes
                        // either very unlikely.
                        if (!addedToQueue)
                        {
                            return ToastAddRemoveResult.Failed;
                        }
                        
                        return CallBridgeApp(LaunchUiToFetchToasts) ? ToastAddRemoveResult.LaunchningUI : ToastAddRemoveResult.Failed;
                    case AppLaunchStatus.FIDA:
                        return ToastAddRemoveResult.FIDA;
                    default:
                        return ToastAddRemoveResult.Failed;    
                }
            }
            catch (Exception ex)
            {
                _Logger.Error($"RemoveToastFromActionCenterByFriendlyName: Unexpected behavior, Exception Message: {ex.Message}");
            }
            return ToastAddRemoveResult.Failed;
        }

        /// <summary>
        /// Get the full list of queued toasts.
        /// </summary>
        /// <returns>Read-only collection of toasts.</returns>
        public IReadOnlyCollection<ToastNotificationModel> GetList()
        {
            // Returns the manager's read-only wrapper over its live list, so callers see later
            // changes to the queue.
            return _ToastManager.GetList();
        }

        /// <summary>
        /// Add the toast to Actioncenter.
        /// </summary>
        /// <param name="toast"></param>
        /// <returns>True if added successfully.</returns>
        public ToastAddRemoveResult Add(ToastNotificationModel toast)
        {
            try
            {
                // Friendly name and contract must both be non-empty, because the disable lists
                // checked below are keyed on them; otherwise the call fails without logging.
                if (toast == null || string.IsNullOrEmpty(toast.FriendlyName) || string.IsNullOrEmpty(toast.Contract))
                {
                    return ToastAddRemoveResult.Failed;
                }
                
                // Locked on the metadata store so these checks cannot interleave with disable or
                // enable calls, which lock the same object.
                lock (_ToastMetadataStore)
                {
                    // With global notifications off, only the six names in _PrivacyKeyExceptionSet
                    // get through: Privacy_MicLocked is still accepted, while a toast with any
                    // other friendly name is refused. The exception does not bypass the disable
                    // checks below.
                    if (!_PrivacyKeyExceptionSet.Contains(toast.FriendlyName) && !PersistentSetting.GlobalNotification)
                    {
                        return ToastAddRemoveResult.Failed;
                    }

                    if (_ToastMetadataStore.IsDisabledFriendlyNameInHashSet(toast.FriendlyName))
                    {
                        return ToastAddRemoveResult.Failed;
                    }

                    if (_ToastMetadataStore.IsDisabledContractNameInHashSet(toast.Contract))
                    {
                        return ToastAddRemoveResult.Failed;
                    }
                }

                // The package check runs outside the lock; Failed or NotInstalled stop before
                // anything is recorded, while OkToLanuch and FIDA go on to queue the toast.
                AppLaunchStatus appLaunchStatus = _UIPackageChecker(_PackageFamilyName);
                if (appLaunchStatus == AppLaunchStatus.Failed || appLaunchStatus == AppLaunchStatus.NotInstalled)
                {
                    return ToastAddRemoveResult.Failed;
                }

                lock (_ToastMetadataStore)
                {
                    // Friendly names of toasts flagged ExpiresOnReboot are recorded before queuing
                    // so OnStart can clear them after the next start; the name stays recorded even
                    // if queuing below returns false.
                    if (toast.ExpiresOnReboot)
                    {
                        _ToastMetadataStore.AddRebootToastFriendlyName(toast.FriendlyName);
                    }
                }

                // Returns false for a duplicate id or Guid.Empty, which falls through to Failed.
                bool addedToQueue = _ToastManager.Add(toast);
                if (addedToQueue)
                {
                    // OkToLanuch launches the UI to fetch the queue, while FIDA leaves the toast
                    // queued without a launch; any other status that reaches this point returns
                    // Failed, and the toast stays queued.
                    if (appLaunchStatus == AppLaunchStatus.OkToLanuch)
                    {
                        return CallBridgeApp(LaunchUiToFetchToasts) ? ToastAddRemoveResult.LaunchningUI : ToastAddRemoveResult.Failed;
                    }
                    else if (appLaunchStatus == AppLaunchStatus.FIDA)
                    {
                        return ToastAddRemoveResult.FIDA;
                    }
                }
            }
            catch (Exception ex)
            {
                _Logger.Error("Add: Unexpected behavior encountered", ex);
            }

            return ToastAddRemoveResult.Failed;
        }


        /// <summary>
        /// Remove the toast from ActionCenter by Id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>True if removal succeed.</returns>
        public bool RemoveById(Guid id)
        {
            // Returns false for an empty queue, for Guid.Empty or for an id that is not queued.
            return _ToastManager.RemoveById(id);
        }

        /// <summary>
        /// Remove toast from ActionCenter by contract name.
        /// </summary>
        /// <param name="contractName"></param>
        /// <returns>True if the last removal succeeded.</returns>
        public bool RemoveByContractName(string contractName)
        {
            // Starts as true, so a contract with no queued toasts reports success.
            bool removeAll = true;
            // The manager returns a copied list, so removing by id inside the loop does not change
            // the collection being enumerated.
            var toasts = _ToastManager.GetListByContractName(contractName);

            foreach (var item in toasts)
            {
                // Each pass overwrites the flag, so a failed removal is hidden by a later
                // successful one.
                removeAll = _ToastManager.RemoveById(item.Id);
            }

            return removeAll;
        }

        /// <summary>
        /// Remove all toasts.
        /// </summary>
        /// <returns>True if all toasts are removed successfully.</returns>
        public bool RemoveAll()
        {
           return _ToastManager.RemoveAll();
        }
       
        /// <summary>
        /// Respond to the selection on a particular type of notification, there is an action defined in the notification which the user can take.
        /// </summary>
        /// <param name="actionInfo">Action info from Toast.</param>
        /// <returns>True if triggered successfully.</returns>
        public bool ActionTriggered(ActionInfo actionInfo)
        {
            // Stays true unless contract dispatch throws; the reboot branch can also return false
            // early when its action text does not parse.
            bool actionCompleted = true; // True - by default for toast plugin action.

            // One telemetry event is built per call and tagged with the action's friendly name;
            // each path below adds a single State pair and then sends it.
            ComplexEvent evt = new ComplexEvent
            {
                Tag = new EventTag { Value = "DO-Toast-" + actionInfo.FriendlyName },
                KeyValuePairs = new List<KeyValuePair<string, string>>()
            };

            // The header-click and body-click ids are compared case-insensitively; both paths only
            // log and send State ClickHeader or ClickBody, then return true without running any
            // handler.
            if (string.Compare(actionInfo.Action, _ClickToastHeaderId, CultureInfo.InvariantCulture,
                               CompareOptions.IgnoreCase) == 0)
            {
                _Logger.Info( $"ActionTriggered: User click on the header of toast Id: {actionInfo.ToastId.ToString()}, contract: {actionInfo.ContractName}, friendlyName: {actionInfo.FriendlyName}" );
                try
                {
                    // sending telmetry
                    evt.KeyValuePairs.Add(new KeyValuePair<string, string>("State", "ClickHeader"));
                    // The null-conditional calls skip telemetry when there is no router or
                    // telemetry service, and the empty catch keeps a telemetry failure from
                    // changing the result.
                    CommandRouter?.Get<ITelemetry>()?.Send(evt);
                }
                catch
                {
                }
                return true;
            }

            if (string.Compare(actionInfo.Action, _ClickToastId, CultureInfo.InvariantCulture,
                               CompareOptions.IgnoreCase) == 0)
            {
                _Logger.Info($"ActionTriggered: User click on the toast Id: {actionInfo.ToastId.ToString()}, contract: {actionInfo.ContractName}, friendlyName: {actionInfo.FriendlyName}");
                try
                {
                    // sending telmetry
                    evt.KeyValuePairs.Add(new KeyValuePair<string, string>("State", "ClickBody"));
                    CommandRouter?.Get<ITelemetry>()?.Send(evt);
                }
                catch
                {
                }
                return true;
            }
            
            // For every other action, the raw action string is sent as State before dispatch.
            try
            {
                // sending telmetry
                evt.KeyValuePairs.Add(new KeyValuePair<string, string>("State", actionInfo.Action));
                CommandRouter?.Get<ITelemetry>()?.Send(evt);

            }
            catch
            {
            }
            // Handle all UWP toast actions, 2 scenarios now:
            //1. Reboot toasts - 2 actions:
            //  a.Reboot now -> call shutdown API
            //  b.Later - do nothing
            RebootToastType rebootType;
            // The friendly name counts as a reboot toast only when it names a RebootToastType
            // member; Enum.TryParse also accepts numeric text, so "5" is stopped by the digit
            // check, and "-1", which passes that check, is stopped by IsDefined.
            if (!string.IsNullOrEmpty(actionInfo.FriendlyName) &&
                !char.IsDigit(actionInfo.FriendlyName.First()) &&
                Enum.TryParse(actionInfo.FriendlyName, out rebootType) &&
                Enum.IsDefined(typeof(RebootToastType), rebootType))
            {
                lock (_ToastMetadataStore)
                {
                    // Once the user acts, the name is dropped from the reboot set, so OnStart will
                    // not clear it again on the next start.
                    _ToastMetadataStore.RemoveRebootToastFriendlyName(actionInfo.FriendlyName);
                }

                GenericToastAction actionValue;
                // Only text that does not parse returns false here; numeric text parses to a value
                // with no handler, and the method then returns true.
                if (Enum.TryParse(actionInfo.Action, out actionValue) == false)
                {
                    _Logger.Error("ActionTriggered: Invalid Reboot action");
                    return false;
                }


                // RestartNow reboots and RestartLater only logs; a parsed action with no
                // dictionary entry does nothing and returns true.
                if (_GenericToastActionHandlerDictionary.TryGetValue(actionValue, out GenericToastActionHandler handler))
                {
                    handler(this, actionInfo);
                }
            }
            // 2.Other Generic toasts
            else
            {
                GenericToastAction actionValue;

                // Action text that names a defined GenericToastAction, such as Suppression or
                // FindOutMore, is handled locally and returns true whether or not a handler
                // exists.
                if (!string.IsNullOrEmpty(actionInfo.Action) &&
                  !char.IsDigit(actionInfo.Action.First()) &&
                  Enum.TryParse(actionInfo.Action, out actionValue) &&
                  Enum.IsDefined(typeof(GenericToastAction), actionValue))
                {
                    if (_GenericToastActionHandlerDictionary.TryGetValue(actionValue, out GenericToastActionHandler handler))
                    {
                        handler(this, actionInfo);
                    }
                    return true;
                }
                else
                {
                    try
                    {
                        // Any other action goes to the contract named in the action info; an
                        // unknown name yields null, and the method returns true without
                        // dispatching.
                        Type contractType = ContractManager.GetContract(actionInfo.ContractName);
                        if (contractType != null)
                        {
                            // CommandRouter.Get() is a Generic method. Hence this one-time reflect method call.
                            var genericMethod = typeof(IPluginCommandRouter).GetMethod("Get").MakeGenericMethod(contractType);
                            var serviceReference = genericMethod.Invoke(CommandRouter, null);
                            // If the service for that contract type is not an IContract,
                            // OnUserAction is skipped and the result stays true.
                            IContract contractReference = serviceReference as IContract;

                            contractReference?.OnUserAction(actionInfo);
                        }
                    }
                    catch (Exception ex)
                    {

                        // Lookup, reflection and handler exceptions, including those thrown inside
                        // OnUserAction, are logged and reported as false.
                        _Logger.Error("ActionTriggered: Error", ex);
                        actionCompleted = false;
                    }
                }
            }
           

            return actionCompleted;
        }

        ///<summary>
        ///Provids the capability to permanently disable of toasts by Friendly Name.
        /// </summary>
        /// <param name="friendlyName"></param>
        /// <param name="contractName"></param>
        /// <returns></returns>
        public bool DisableByFriendlyName(string friendlyName, string contractName)
        {
            // The store lock is held across recording the name and removing every queued toast
            // with exactly that friendly name, so Add's disabled checks cannot run in between.
            // Queued toasts are removed even when the store reports no addition, and the return
            // value reflects only the store call.
            lock (_ToastMetadataStore)
            {
                bool addedToDB = _ToastMetadataStore.AddDisabledFriendlyName(friendlyName, contractName);
                var toasts = _ToastManager.GetListByFriendlyName(friendlyName);
                foreach (var toast in toasts)
                {
                    _ToastManager.RemoveById(toast.Id);
                }

                return addedToDB;
            }
        }

        ///<summary>
        ///Provids the capability to permanently disable of toasts by Contract
        /// </summary>
        /// <param name="contractName"></param>
        /// <returns></returns>
        public bool DisableByContractName(string contractName)
        {
            lock (_ToastMetadataStore)
            {
                bool addedToDB = _ToastMetadataStore.AddDisabledContractName(contractName);

                // Matches on the toast's contract with an invariant-culture, case-sensitive
                // comparison and removes each match from a copied list.
                var toasts = _ToastManager.GetListByContractName(contractName);
                foreach (var toast in toasts)
                {
                    _ToastManager.RemoveById(toast.Id);
                }
                return addedToDB;
            }
        }

        /// <summary>
        /// To enable friendlyname
        /// </summary>
        /// <param name="friendlyName"></param>
        /// <returns></returns>
        public bool EnableByFriendlyName(string friendlyName)
        {
            lock (_ToastMetadataStore)
            {
                // Only takes the name off the disabled list; toasts removed when it was disabled
                // are not restored.
                return _ToastMetadataStore.RemoveDisabledFriendlyName(friendlyName);
            }
        }

        /// <summary>
        /// To enable friendlyname by contractname
        /// </summary>
        /// <param name="contractName"></param>
        /// <returns></returns>
        public bool EnableAllFriendlyNamesByContractName(string contractName)
        {
            lock (_ToastMetadataStore)
            {
                return _ToastMetadataStore.RemoveDisabledFriendlyNamesByContractName(contractName);
            }
        }


        /// <summary>
        /// To enable contractname
        /// </summary>
        /// <param name="contractName"></param>
        /// <returns></returns>
        public bool EnableByContractName(string contractName)
        {
            lock (_ToastMetadataStore)
            {
                // Clears the contract-level entry only; disabled friendly names recorded for this
                // contract stay until EnableAllFriendlyNamesByContractName or EnableAll.
                return _ToastMetadataStore.RemoveDisabledContractName(contractName);
            }
        }
        
        /// <summary>
        /// To enable all
        /// </summary>
        /// <returns></returns>
        public bool EnableAll()
        {
            _Logger.Info("EnableAll: Invoked");
            // Clears both disabled lists but leaves the reboot-toast names and the global switch
            // unchanged; it returns true in every case.
            lock (_ToastMetadataStore)
            {
                _ToastMetadataStore.ClearDisabledFriendlyName();

                _ToastMetadataStore.ClearDisabledContractName();
            }

            return true;
        }


        /// <summary>
        /// Get all friendly name list
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllDisabledFriendlyName()
        {
            lock (_ToastMetadataStore)
            {
                return _ToastMetadataStore.GetDisabledFriendlyName();
            }
        }

        /// <summary>
        /// Get all contract name list
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllDisabledContractName()
        {
            lock (_ToastMetadataStore)
            {
                return _ToastMetadataStore.GetDisabledContractName();
            }
        }

        /// <summary>
        /// Get global notificaiton
        /// </summary>
        /// <returns></returns>
        public bool GetGlobalNotificationsEnabled()
        {
            // Read directly from PersistentSetting, which SaveSettingsFile configures against
            // Toast.cfg.
            return PersistentSetting.GlobalNotification;
        }

        /// <summary>
        /// set global notification to enable / disable
        /// </summary>
        /// <param name="enabled"></param>
        public void SetGlobalNotificationsEnabled(bool enabled)
        {
            // The old value is captured first so the settings-changed message carries both old and
            // new values under IToast.GlobalNotification; the message is sent even when the value
            // is unchanged.
            bool oldGlobalNotification = PersistentSetting.GlobalNotification;
            PersistentSetting.GlobalNotification = enabled;

            // clientAnnunciator is set in OnActivate, so this call needs the plugin to be
            // activated first.
            clientAnnunciator.SendMessage(new SettingsChangedMessage(typeof(IToast),
                                                                     new List<ChangedSettings>()
                                                                     {
                                                                        new ChangedSettings(
                                                                          new RalveZa.Contract.Settings.SettingsName("IToast.GlobalNotification"),
                                                                          oldGlobalNotification, enabled)
                                                                     })
                                                                     );
        }
        #endregion
        #region Constants

        /// <summary>
        /// Toast from DO is in a UWP app. Hence we call the bridge app to relay call to DO UWP APP.
        /// </summary>
        private const string _PackageFamilyName = "TorritixInc.RalveZa_htrsf667h5kn2";

        /// <summary>
        /// Static so the lambdas in the handler dictionary's field initializer can use it, since
        /// instance members cannot be referenced there.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(Toast));

        /// <summary>
        /// Queue of toasts waiting to be fetched by the DO UI app.
        /// </summary>
        private readonly IToastManager _ToastManager = new ToastManager();

        /// <summary>
        /// Holds the disabled names and reboot-toast names; this instance is also the lock object
        /// for every metadata read and change in the plugin.
        /// </summary>
        private readonly IToastMetadataStore _ToastMetadataStore = new ToastMetadataStore();
        /// <summary>
        /// Launch DO UI to fetch toasts queued.
        /// </summary>
        private readonly string LaunchUiToFetchToasts = "ralveza.ui://toasthandler/notify/default";

        // Action id of Click action on toast.
        private readonly string _ClickToastId = "F6153A96-A46E-497E-9C5C-E03E9D7C0610";
        // Action id of Click action on header only.
        private readonly string _ClickToastHeaderId = "FA17BFA7-0A31-4A65-BB26-DD75A7D61910";

        /// <summary>
        /// Number of times to retry when launching UI.
        /// </summary>
        private const int _CallBridgeAppRetryCount = 2;
        /// <summary>
        /// The Function to launch process in user context.
        /// </summary>
        private readonly Func<string, string, bool, int> _LaunchProcess = LogonUser.LaunchProcess;

        /// <summary>
        /// The Function to check whether the UI package is present.
        /// </summary>
        private readonly Func<string, AppLaunchStatus> _UIPackageChecker = AppxPackageManager.IsAppReadyToLaunch;
        /// <summary>
        /// Maps a file name to a path in local application data; SaveSettingsFile uses it for
        /// Toast.cfg.
        /// </summary>
        private Func<string, string> _GetLocalPathName = ApplicationData.GetLocalPathName;
        /// <summary>
        /// hashset of the privacy keys that can come in while global notification is off.
        /// </summary>
        private readonly HashSet<string> _PrivacyKeyExceptionSet = new HashSet<string>
        {
            "Privacy_MicUnlocked",
            "Privacy_MicLocked",
            "Privacy_CameraUnlocked",
            "Privacy_CameraLocked",
            "Privacy_SafeScreenOn",
            "Privacy_SafeScreenOff"
        };

        // Dictionary of generic toast action handlers.

        #region GenericToastActionHandlers

        private readonly Dictionary<GenericToastAction, GenericToastActionHandler>
            _GenericToastActionHandlerDictionary = new Dictionary<GenericToastAction, GenericToastActionHandler>()
            {
                {
                    // reboot
                    GenericToastAction.RestartNow, (IToast iToast, ActionInfo actionInfo) =>
                    {
                        _Logger.Info("User click reboot on the toast");
                        // The reboot is requested through LogonUser.Execute with
                        // SeShutdownPrivilege named, using the shutdown arguments described at the
                        // P/Invoke declaration.
                        LogonUser.Execute(() =>
                        {
                            InitiateSystemShutdown("", "", 0, false, true);
                        }, "SeShutdownPrivilege");
                    }
                },
                {
                    // reboot later
                    GenericToastAction.RestartLater, (IToast iToast, ActionInfo actionInfo) =>
                    {
                        _Logger.Info("User click reboot later on the toast");
                    }
                },
                {
                    //  Identity
                    GenericToastAction.Suppression, (IToast iToast, ActionInfo actionInfo) =>
                    {
                        string userinput;
                        // The choice is read from UserInput under the name of the
                        // SuppressionDropdown key; a missing entry only logs and changes nothing.
                        if (actionInfo.UserInput.TryGetValue(GenericToastInputKey.SuppressionDropdown.ToString(), out userinput) == false)
                        {
                            _Logger.Error("Invalid user input for suppression toast");
                            return;
                        }

                        GenericToastDropdownItemKey dropdownItemKey;
                        // Only a value that names DoNotDisplayThisMessage disables the toast; any
                        // other value, including unparsable or numeric text, keeps it enabled.
                        if (Enum.TryParse(userinput, out dropdownItemKey) && Enum.IsDefined(typeof(GenericToastDropdownItemKey), dropdownItemKey) &&
                            dropdownItemKey == GenericToastDropdownItemKey.DoNotDisplayThisMessage)
                        {
                            _Logger.Info($"User selects - Do not display this message again. FriendlyName: {actionInfo.FriendlyName}");
                            if(iToast != null)
                            {
                                // iToast is the plugin that ActionTriggered passes in, so this
                                // runs DisableByFriendlyName, which also removes queued toasts
                                // with that name.
                                iToast.DisableByFriendlyName(actionInfo.FriendlyName, actionInfo.ContractName);
                            }
                        }
                        else
                        {
                            _Logger.Info($"User selects - Continue to display this message. Or invalid dropdown item key. FriendlyName: {actionInfo.FriendlyName}");
                        }
                        
                    }
                },
                {
                    // Identity - Discoverability
                    GenericToastAction.FindOutMore, (IToast iToast, ActionInfo actionInfo) =>
                    {
                        _Logger.Info("User selects - Find Out More in Discoverability toast");
                    }

                },
            };

        #endregion

        /// <summary>
        /// Static, so all instances share one annunciator, and only the first activation fetches
        /// it.
        /// </summary>
        private static IClientAnnunciator clientAnnunciator;

        #endregion
        
        protected override void OnActivate()
        {
            // CallBridgeApp waits on this mutex, so activation must come before any Add or removal
            // that launches the UI.
            _CallBridgeAppMutex = new Mutex();
            
            if (clientAnnunciator == null)
            {
                clientAnnunciator = CommandRouter.Get<IClientAnnunciator>();
            }
        }

        protected override void OnDeactivate()
        {
            _CallBridgeAppMutex?.Dispose();
        }

        protected override void OnStart()
        {
            // Each reboot-toast name saved earlier is passed to
            // RemoveToastFromActionCenterByFriendlyName, which queues a placeholder and launches
            // the UI; the set is then cleared, so each name is handled on one start only.
            lock (_ToastMetadataStore)
            {
                var rebootToastFriendlyNames = _ToastMetadataStore.GetRebootToastFriendlyName();
                foreach (string rebootToastFriendlyName in rebootToastFriendlyNames)
                {
                    RemoveToastFromActionCenterByFriendlyName(rebootToastFriendlyName);
                }
                _ToastMetadataStore.ClearRebootFriendlyName();
            }

            // Runs after the reboot cleanup; any error is swallowed inside SaveSettingsFile.
            SaveSettingsFile();
        }
    }

    /// <summary>
    /// In-memory toast queue kept in insertion order with unique, non-empty ids; Add, RemoveById,
    /// RemoveAll and GetCount lock on the list itself, while GetById, GetList and the filtered
    /// getters read it without locking.
    /// </summary>
    public class ToastManager : IToastManager
    {
        private readonly List<ToastNotificationModel> _ToastNotificationList = new List<ToastNotificationModel>();

        /// <summary>
        /// Get by Id.
        /// </summary>
        /// <param name="id">Identifier.</param>
        /// <returns>The toast Model.</returns>
        public ToastNotificationModel GetById(Guid id)
        {
            // Returns the first toast with the id, or null when there is none.
            return _ToastNotificationList.Where(x => x.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Get the list.
        /// </summary>
        /// <returns>ReadOnlyCollection of toast list.</returns>
        public IReadOnlyCollection<ToastNotificationModel> GetList()
        {
            // Wraps the live list rather than copying it, so later adds and removes show through
            // the returned collection.
            return new ReadOnlyCollection<ToastNotificationModel>(_ToastNotificationList);
        }

        /// <summary>
        /// Gets all Toasts by Contract
        /// </summary>
        /// <param name="contractName"></param>
        /// <returns></returns>
        public IReadOnlyCollection<ToastNotificationModel> GetListByContractName(string contractName)
        {
            // Copies the matches into a new list, so callers can remove toasts while iterating the
            // result; the comparison is invariant-culture and case-sensitive.
            return new ReadOnlyCollection<ToastNotificationModel>(_ToastNotificationList.Where(x => string.Compare(x.Contract, contractName,
                                                                                                                    StringComparison.InvariantCulture) == 0).ToList());
        }


        /// <summary>
        /// Gets all Toasts by friendly name
        /// </summary>
        /// <param name="friendlyName"></param>
        /// <returns></returns>
        public IReadOnlyCollection<ToastNotificationModel> GetListByFriendlyName(string friendlyName)
        {
            return new ReadOnlyCollection<ToastNotificationModel>(_ToastNotificationList.Where(x => string.Compare(x.FriendlyName , friendlyName,
                                                                                                                    StringComparison.InvariantCulture) == 0).ToList());
        }

        /// <summary>
        /// Add new Toast to the Toast notification list.
        /// </summary>
        /// <param name="toastNotificationModel">Toast.</param>
        /// <returns>True if Toast added successfully.</returns>
        public bool Add(ToastNotificationModel toastNotificationModel)
        {
            // Null, a Guid.Empty id and a full list of int.MaxValue entries are rejected before
            // the lock is taken.
            if (toastNotificationModel == null || toastNotificationModel.Id == Guid.Empty ||
                _ToastNotificationList.Count == int.MaxValue)
            {
                // hit queue limit
                return false;
            }

            int index = -1;

            lock (_ToastNotificationList)
            {
                // An existing id is never replaced: a second toast with the same id leaves the
                // list unchanged, and the method returns false.
                index = _ToastNotificationList.FindIndex(x => x.Id == toastNotificationModel.Id);
                if (index == -1)
                {
                    // not found, add it.
                    _ToastNotificationList.Add(toastNotificationModel);
                }
                
            }

            return index == -1;
        }

        /// <summary>
        /// Finds the toast notification by id.
        /// </summary>
        /// <param name="id">Id.</param>
        /// <returns>True if the Toast Notification is removed.</returns>
        public bool RemoveById(Guid id)
        {
            // Returns false early for an empty list or Guid.Empty, checked before the lock is
            // taken.
            if (_ToastNotificationList.Count == 0 || id == Guid.Empty)
            {
                return false;
            }

            int index = -1;
            lock (_ToastNotificationList)
            {
                // Add keeps ids unique, so at most one entry matches and needs removing.
                index = _ToastNotificationList.FindIndex(x => x.Id == id);
                if (index > -1)
                {
                    _ToastNotificationList.RemoveAt(index);
                }
            }

            return index > -1;
        }

        /// <summary>
        /// Removes all.
        /// </summary>
        /// <returns>True always unless exception thrown.</returns>
        public bool RemoveAll()
        {
            lock (_ToastNotificationList)
            {
                _ToastNotificationList.Clear();
            }
            return true;
        }

        /// <summary>
        /// Get the current list count.
        /// </summary>
        /// <returns>Count</returns>
        public int GetCount()
        {
            int listCount = 0;
            lock (_ToastNotificationList)
            {
                // Read under the lock; CallBridgeApp's retry loop uses this count to decide
                // whether to launch again.
                listCount = _ToastNotificationList.Count;
            }
            return listCount;
        }
    }


    /// <summary>
    /// ToastMetadata class to store disabled FriendlyNames in the toast.cfg file as serialized hash sets
    /// </summary>
    [Serializable]
    [XmlRoot("ToastMetadata")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class ToastMetadata
    {
        /// <summary>
        /// Each entry is serialized as an element under this name; entries compare by friendly name
        /// only, so disabling a name again under another contract keeps the first entry.
        /// </summary>
        [XmlElement("DisabledFriendlyNameHashSet")]
        public HashSet<FriendlyNameWithMetadata> DisabledFriendlyNameHashSet { get; set; } = new HashSet<FriendlyNameWithMetadata>();
        /// <summary>
        /// Contracts disabled as a whole, stored as plain names.
        /// </summary>
        [XmlElement("DisabledContractNameHashSet")]
        public HashSet<string> DisabledContractNameHashSet { get; set; } = new HashSet<string>();
        /// <summary>
        /// Friendly names of ExpiresOnReboot toasts, which OnStart clears on the next start.
        /// </summary>
        [XmlElement("RebootToastFriendlyNameHashSet")]
        public HashSet<string> RebootToastFriendlyNameHashSet { get; set; } = new HashSet<string>();               
    }
}
