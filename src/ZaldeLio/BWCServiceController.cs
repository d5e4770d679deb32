/*
 * Wraps a set of COM manager interfaces from a bandwidth-control service and exposes them as
 * static calls that return bool. ConnectToService creates the top-level manager and pulls each
 * sub-manager from its factory. It counts the connection as up only when all of them are present,
 * subscribes to network-manager events, and then fills lock-guarded caches of networks, interfaces
 * and interface details. Each private method talks to one manager and returns false when that
 * manager is null. The matching internal overload with a trailing retry flag catches any
 * exception, pings the service, reconnects through ServiceConnection and retries once. Event
 * callbacks refresh the caches on a new thread before raising this class's own events, and the
 * cached lists are handed out as copies.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Linq;

namespace ZaldeLio
{
	class BWCServiceController
	{
		#region HELPERS

        /// <summary>
        /// Default upload limit read from the configuration manager. Initialize sets it to -1 and
        /// each RefreshCachedData pass overwrites it. GetCurrentUploadDownloadLimits falls back to
        /// it when a network's own upload limit is -1.
        /// </summary>
        private static long _lDefaultBandwidthUpLimit;
        /// <summary>
        /// Download counterpart of the field above, with the same -1 start and the same refresh and
        /// fallback rules.
        /// </summary>
        private static long _lDefaultBandwidthDownLimit;

        #endregion HELPERS

        #region NOTIFICATION CALLBACKS

        // NOTIFICATION EVENTS
        internal static event EventHandler<ServiceConnectionStateEventArgs> ServiceConnectionChangedState;
        /// <summary>
        /// Raised from a new worker thread after the caches have been refreshed. The sender is null
        /// and the args are the ones the event sink delivered.
        /// </summary>
        internal static event EventHandler<NetworkInterfaceConnectedEventArgs> NetworkInterfaceConnected;
        /// <summary>
        /// Raised the same way as NetworkInterfaceConnected, once the caches reflect the changed
        /// network information.
        /// </summary>
        internal static event EventHandler<NetworkInfoChangedEventArgs> NetworkInfoChanged;

        #endregion NOTIFICATION CALLBACKS

        #region MEMBERS

        /// <summary>
        /// Advise cookie for the event sink on the network manager's connection point. A value of 0
        /// means not advised; both SetServiceEventListener and ReleaseServiceEventListener test it
        /// before acting.
        /// </summary>
        private static int _cookie_BWCServiceControllerEventSink = 0;
        /// <summary>
        /// Sink object whose two handlers forward notifications to the callbacks below. It is
        /// non-null only between a successful SetServiceEventListener and the next
        /// ReleaseServiceEventListener.
        /// </summary>
        private static BWCServiceControllerEventSink _pBWCServiceControllerEventSink = null;

        /// <summary>
        /// Top-level COM object. Every other manager is obtained through its factory, and
        /// PingService uses it to test whether the service still answers.
        /// </summary>
        private static MibeNo.IBandwidthControlManager _pIBandwidthControlManager = null;

		/// <summary>
		/// Factory from which ConnectToService requests each sub-manager. It is null whenever the
		/// service is not connected.
		/// </summary>
		private static MibeNo.IFactoryManager _pIFactoryManager = null;

		/// <summary>
		/// Sub-managers from the factory. Each private method below checks its own manager for null
		/// and returns false without calling the service when it is missing.
		/// ReleaseServiceConnection sets all of them back to null.
		/// </summary>
		private static MibeNo.IRulesManager _pIRulesManager = null;
        private static MibeNo.ICategoriesManager _pICategoriesManager = null;
        private static MibeNo.INetworkManager _pINetworkManager = null;
        private static MibeNo.IConfigurationManager _pIConfigurationManager = null;
        private static MibeNo.ISpeedTestManager _pISpeedTestManager = null;
		private static MibeNo.IServiceManager _pIServiceManager = null;
		private static MibeNo.IConfigurationFileManager _pIConfigurationFileManager = null;
        private static MibeNo.IMultiInterfaceManager _pIMultiInterfaceManager = null;
        /// <summary>
        /// ConnectToService sets at most one of the two routing managers, chosen by the type the
        /// multi-interface manager reports. The routing methods switch on that type again before
        /// using either field.
        /// </summary>
        private static MibeNo.IMultiInterfaceRoutingManagerType1 _pIMultiInterfaceRoutingManagerType1 = null;
        private static MibeNo.IMultiInterfaceRoutingManagerType2 _pIMultiInterfaceRoutingManagerType2 = null;
        private static MibeNo.IActivityManager _pIActivityManager = null;
        private static MibeNo.IGroupBoostManager _pIGroupBoostManager = null;

        /// <summary>
        /// Each cached collection has its own lock. RefreshCachedData nests some of them: network
        /// info before its connected list, interface info before its connected list, and detailed
        /// before detailed-connected before interface info. New code that needs more than one
        /// should take them in that same order.
        /// </summary>
        private static readonly object _oLockListNetworkInterfaceInfo = new object();
        /// <summary>
        /// Interface list as last fetched. RefreshCachedData replaces this field with the list the
        /// fetch returns, so a copy a reader took earlier keeps the old objects.
        /// </summary>
        private static List<INetworkInterfaceInfo> _listNetworkInterfaceInfo = new List<INetworkInterfaceInfo>();

        private static readonly object _oLockListNetworkInterfaceInfoDetailed = new object();
        /// <summary>
        /// Details for every cached interface, in the same order as the interface list. It is
        /// rebuilt on each refresh from one details call per interface.
        /// </summary>
        private static List<INetworkInterfaceInfoDetailed> _listNetworkInterfaceInfoDetailed = new List<INetworkInterfaceInfoDetailed>();

        private static readonly object _oLockListNetworkInterfaceInfoCurrentlyConnected = new object();
        /// <summary>
        /// Interfaces from the cached list whose ID is not -1, rebuilt from scratch on each
        /// refresh.
        /// </summary>
        private static List<INetworkInterfaceInfo> _listNetworkInterfaceInfoCurrentlyConnected = new List<INetworkInterfaceInfo>();

        private static readonly object _oLockListNetworkInterfaceInfoDetailedCurrentlyConnected = new object();
        /// <summary>
        /// Details for the interfaces whose ID is not -1, filled in the same loop as the full
        /// detailed list.
        /// </summary>
        private static List<INetworkInterfaceInfoDetailed> _listNetworkInterfaceInfoDetailedCurrentlyConnected = new List<INetworkInterfaceInfoDetailed>();

        private static readonly object _oLockListNetworkInfo = new object();
        /// <summary>
        /// Network list with connected networks sorted first and display names assigned. The
        /// refresh replaces it through the wrapper's out argument.
        /// </summary>
        private static List<INetworkInfo> _listNetworkInfo = new List<INetworkInfo>();

        private static readonly object _oLockListNetworkInfoCurrentlyConnected = new object();
        /// <summary>
        /// Networks from the cached list whose Connected flag is true, rebuilt on each refresh.
        /// </summary>
        private static List<INetworkInfo> _listNetworkInfoCurrentlyConnected = new List<INetworkInfo>();

        private static readonly object _oLockDictionaryNetworkInterfaceInfoIDToNetworkInfo = new object();
        /// <summary>
        /// Maps an interface ID to the network whose ID matches that interface's NetworkInfoID. It
        /// is rebuilt on each refresh from a separate interface fetch and used by the percentage
        /// and network-ID lookups.
        /// </summary>
        private static Dictionary<int, INetworkInfo> _dictionaryNetworkInterfaceInfoIDToNetworkInfo = new Dictionary<int, INetworkInfo>();

        /// <summary>
        /// True only after ConnectToService has found every required manager. Each connect attempt
        /// clears it first, and ReleaseServiceConnection clears it too.
        /// </summary>
        private static bool _bServiceConnected = false;

        /// <summary>
        /// Set when a connect attempt fails with the one COM error that ConnectToService checks
        /// for. Nothing in this class sets it back to false.
        /// </summary>
        private static bool _bServiceVersionMismatch = false;
        /// <summary>
        /// Service version filled by UpdateServiceVersion. It stays 0 until a version read
        /// succeeds.
        /// </summary>
        private static int _iServerCOMAPIVersionMajor = 0;
        private static int _iServerCOMAPIVersionMinor = 0;

        /// <summary>
        /// Post-processes every process and domain list returned by the GetProcessDomainlist
        /// wrapper. EnableRateTracking forwards to its flag.
        /// </summary>
        private static IProcessDomainRateTracking _processDomainRateTracking = new ProcessDomainRateTracking();

        #endregion MEMBERS

        #region PUBLIC METHODS

        /// <summary>
        /// Starts a connection attempt through ServiceConnection without subscribing to its state
        /// events. Initialize is the entry point that also subscribes.
        /// </summary>
        internal static bool InitializeConnection()
        {
            return ServiceConnection.ReConnectToService();
        }

        /// <summary>
        /// Drops the event subscription and every manager reference. The cached lists are left as
        /// they are.
        /// </summary>
        internal static void CleanupConnection()
        {
            ReleaseServiceConnection();
        }

        /// <summary>
        /// Releases the event listener first, while the network manager it needs is still set. It
        /// then nulls every manager and marks the service as disconnected.
        /// </summary>
        internal static void ReleaseServiceConnection()
        {
            // This must run before the network manager is nulled below, because unadvising goes
            // through that manager's connection point.
            BWCServiceController.ReleaseServiceEventListener();

            BWCServiceController._pIBandwidthControlManager = null;

            BWCServiceController._pIFactoryManager = null;

            BWCServiceController._pIRulesManager = null;
            BWCServiceController._pICategoriesManager = null;
            BWCServiceController._pINetworkManager = null;
            BWCServiceController._pIConfigurationManager = null;
            BWCServiceController._pISpeedTestManager = null;
            BWCServiceController._pIServiceManager = null;
            BWCServiceController._pIConfigurationFileManager = null;
            BWCServiceController._pIMultiInterfaceManager = null;
            BWCServiceController._pIMultiInterfaceRoutingManagerType1 = null;
            BWCServiceController._pIMultiInterfaceRoutingManagerType2 = null;
            BWCServiceController._pIActivityManager = null;
            BWCServiceController._pIGroupBoostManager = null;

            BWCServiceController._bServiceConnected = false;
        }

        /// <summary>
        /// Handles the sink's interface-connected notification. A new thread refreshes the caches
        /// with retry and then raises NetworkInterfaceConnected with a null sender, so subscribers
        /// always read refreshed data.
        /// </summary>
        private static void NetworkInterfaceConnectedCallback(object sender, NetworkInterfaceConnectedEventArgs networkInterfaceConnectedEventArgs)
        {
            // Notification event may come on a different thread - switch back here
            (new Thread(() =>
            {
                // The refresh runs before the event is raised, so handlers that read the cached
                // lists see the new state. A Thread created this way is a foreground thread, so
                // the process does not exit while it runs.
                BWCServiceController.RefreshCachedData(true);

                if (BWCServiceController.NetworkInterfaceConnected != null)
                {
                    BWCServiceController.NetworkInterfaceConnected(null, networkInterfaceConnectedEventArgs);
                }
            })).Start();
        }

        /// <summary>
        /// Handles the sink's network-info-changed notification with the same pattern: refresh on a
        /// new thread, then raise NetworkInfoChanged with a null sender.
        /// </summary>
        private static void NetworkInfoChangedCallback(object sender, NetworkInfoChangedEventArgs networkInfoChangedEventArgs)
        {
            // Notification event may come on a different thread - switch back here
            (new Thread(() =>
            {
                // This refresh passes true, so a failure while the service is down can trigger one
                // reconnect and one more refresh before the event fires.
                BWCServiceController.RefreshCachedData(true);

                if (BWCServiceController.NetworkInfoChanged != null)
                {
                    BWCServiceController.NetworkInfoChanged(null, networkInfoChangedEventArgs);
                }
            })).Start();
        }

        /// <summary>
        /// Subscribes to ServiceConnection's state changes before reconnecting, so any state change
        /// raised during the reconnect is forwarded. Each call adds the handler again, so calling
        /// it twice without Shutdown forwards every change twice.
        /// </summary>
        private static bool InitializeService()
        {
            ServiceConnection.ServiceConnectionChangedState += BWCServiceController.ServiceConnectionChangedStateCallback;

            bool bRetVal = ServiceConnection.ReConnectToService();
            
            return bRetVal;
        }

        /// <summary>
        /// Resets both default limits to -1, meaning not yet read, then subscribes and connects.
        /// The result is whatever ServiceConnection.ReConnectToService returns.
        /// </summary>
        internal static bool Initialize()
        {
            bool bRetVal = false;

            BWCServiceController._lDefaultBandwidthUpLimit = -1;
            BWCServiceController._lDefaultBandwidthDownLimit = -1;

            bRetVal = BWCServiceController.InitializeService();

            return bRetVal;
        }

        /// <summary>
        /// Removes the forwarding handler first, so state changes raised while ServiceConnection
        /// shuts down are not passed on to this class's subscribers.
        /// </summary>
        internal static void Shutdown()
        {
            ServiceConnection.ServiceConnectionChangedState -= BWCServiceController.ServiceConnectionChangedStateCallback;

            ServiceConnection.Shutdown();
        }

        /// <summary>
        /// Reflects the last connect attempt only and does not contact the service. Use PingService
        /// for a live check.
        /// </summary>
        internal static bool ServiceConnected()
        {
            return BWCServiceController._bServiceConnected;
        }

        internal static bool ServiceVersionMismatch()
        {
            return BWCServiceController._bServiceVersionMismatch;
        }

        /// <summary>
        /// Always returns true. Both outs are 0 when the version has never been read.
        /// </summary>
        internal static bool GetVersion(out int iVersionMajor, out int iVersionMinor)
        {
            iVersionMajor = BWCServiceController._iServerCOMAPIVersionMajor;
            iVersionMinor = BWCServiceController._iServerCOMAPIVersionMinor;

            return true;
        }

        /// <summary>
        /// Returns false when there is no top-level manager or when Ping throws. Every wrapper
        /// calls this after an exception to decide whether a reconnect is needed.
        /// </summary>
        internal static bool PingService()
        {
            bool bRetVal = false;

            if (BWCServiceController._pIBandwidthControlManager != null)
            {
                try
                {
                    bRetVal = BWCServiceController._pIBandwidthControlManager.Ping();
                }
                catch (Exception ex)
                {
                    // Eat the exception
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Unadvises only when the network manager, the sink and a non-zero cookie are all present.
        /// The cookie is reset and the sink's handlers removed even when unadvising was skipped or
        /// failed, so SetServiceEventListener can advise again later.
        /// </summary>
        internal static void ReleaseServiceEventListener()
        {
            if (BWCServiceController._pINetworkManager != null &&
                BWCServiceController._pBWCServiceControllerEventSink != null &&
                BWCServiceController._cookie_BWCServiceControllerEventSink != 0)
            {
                // If the manager does not implement IConnectionPointContainer the cast gives null
                // and unadvising is skipped.
                IConnectionPointContainer pNetworkManagerIConnectionPointContainer = BWCServiceController._pINetworkManager as IConnectionPointContainer;

                if (pNetworkManagerIConnectionPointContainer != null)
                {
                    // The connection point is found by the GUID of the event interface, the same
                    // one SetServiceEventListener advises on.
                    Guid bwcNetworkManagerEvents = typeof(MibeNo._INetworkManagerEvents).GUID;
                    IConnectionPoint pNetworkManagerIConnectionPoint = null;

                    try
                    {
                        pNetworkManagerIConnectionPointContainer.FindConnectionPoint(ref bwcNetworkManagerEvents, out pNetworkManagerIConnectionPoint);

                        if (pNetworkManagerIConnectionPoint != null)
                        {
                            pNetworkManagerIConnectionPoint.Unadvise(BWCServiceController._cookie_BWCServiceControllerEventSink);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Eat the exception - no more event notifications for this session (no additional reporting for this case)
                    }
                }
            }

            // The reset sits outside the checks above so that a stale cookie never blocks a later
            // SetServiceEventListener call.
            BWCServiceController._cookie_BWCServiceControllerEventSink = 0;

            try
            {
                if (BWCServiceController._pBWCServiceControllerEventSink != null)
                {
                    // Detaching both handlers keeps a sink that the service may still hold from
                    // calling back into this class.
                    BWCServiceController._pBWCServiceControllerEventSink.NetworkInterfaceConnectedEventHandler -= BWCServiceController.NetworkInterfaceConnectedCallback;
                    BWCServiceController._pBWCServiceControllerEventSink.NetworkInfoChangedEventHandler -= BWCServiceController.NetworkInfoChangedCallback;

                    BWCServiceController._pBWCServiceControllerEventSink = null;
                }
            }
            catch (Exception ex)
            {
                // Eat the exception - can still be a benign error
            }
        }

        /// <summary>
        /// Advises a new sink only when none exists and the cookie is 0, so repeated calls never
        /// advise twice. Exceptions from FindConnectionPoint or Advise are not caught here and
        /// reach ConnectToService's catch.
        /// </summary>
        internal static void SetServiceEventListener()
        {
            if (BWCServiceController._pINetworkManager != null &&
                BWCServiceController._pBWCServiceControllerEventSink == null &&
                BWCServiceController._cookie_BWCServiceControllerEventSink == 0)
            {
                IConnectionPointContainer pNetworkManagerIConnectionPointContainer = BWCServiceController._pINetworkManager as IConnectionPointContainer;

                if (pNetworkManagerIConnectionPointContainer != null)
                {
                    IConnectionPoint pNetworkManagerIConnectionPoint;
                    Guid bwcNetworkManagerEvents = typeof(MibeNo._INetworkManagerEvents).GUID;

                    pNetworkManagerIConnectionPointContainer.FindConnectionPoint(ref bwcNetworkManagerEvents, out pNetworkManagerIConnectionPoint);

                    if (pNetworkManagerIConnectionPoint != null)
                    {
                        // The sink's handlers are attached before Advise, so a notification that
                        // arrives right after advising already has somewhere to go.
                        BWCServiceController._pBWCServiceControllerEventSink = new BWCServiceControllerEventSink();

                        BWCServiceController._pBWCServiceControllerEventSink.NetworkInterfaceConnectedEventHandler += BWCServiceController.NetworkInterfaceConnectedCallback;
                        BWCServiceController._pBWCServiceControllerEventSink.NetworkInfoChangedEventHandler += BWCServiceController.NetworkInfoChangedCallback;

                        // Advise writes the cookie straight into the static field that
                        // ReleaseServiceEventListener later passes to Unadvise.
                        pNetworkManagerIConnectionPoint.Advise(
                            BWCServiceController._pBWCServiceControllerEventSink,
                            out BWCServiceController._cookie_BWCServiceControllerEventSink);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every cache in four steps: default limits; the network list with its connected
        /// subset and an ID map; the interface-to-network map; then the interface list, its
        /// connected subset and per-interface details. The result is the last step's value: the
        /// last details result, or the interface fetch result when no interfaces come back.
        /// Exceptions reach the RefreshCachedData(bool) wrapper, the only caller of this overload.
        /// </summary>
        private static bool RefreshCachedData()
        {
            bool bRetVal = false;

            // Omitting the retry flag picks the private overload, so a failure here throws into
            // the wrapper rather than retrying on its own. With no configuration manager both
            // fields become -1.
            BWCServiceController.GetDefaultNetworkInterfaceLimits(out BWCServiceController._lDefaultBandwidthUpLimit, out BWCServiceController._lDefaultBandwidthDownLimit);

            // Networks keyed by ID, with ID -1 left out. The next step uses this map to link
            // interfaces to their networks.
            Dictionary<int,INetworkInfo> dictionaryNetworkInfoID = new Dictionary<int, INetworkInfo>();

            lock (BWCServiceController._oLockListNetworkInfo)
            {
                // The out argument is the static field itself, so the wrapper replaces it with a
                // fresh list as soon as the fetch starts. Passing true lets this single fetch
                // reconnect and retry by itself.
                bRetVal = BWCServiceController.GetNetworkInfoList(out BWCServiceController._listNetworkInfo, true);
                if (bRetVal == true && BWCServiceController._listNetworkInfo != null)
                {
                    lock (BWCServiceController._oLockListNetworkInfoCurrentlyConnected)
                    {
                        BWCServiceController._listNetworkInfoCurrentlyConnected.Clear();

                        foreach (INetworkInfo networkInfo in BWCServiceController._listNetworkInfo)
                        {
                            // -1 marks a network without an ID, so it is kept out of the map. If
                            // two networks share an ID, the later one in the sorted list wins.
                            if (networkInfo.ID != -1)
                            {
                                dictionaryNetworkInfoID[networkInfo.ID] = networkInfo;
                            }

                            if (networkInfo.Connected == true)
                            {
                                BWCServiceController._listNetworkInfoCurrentlyConnected.Add(networkInfo);
                            }
                        }
                    }
                }
            }

            List<INetworkInterfaceInfo> listNetworkInterfaceInfoTemp;
            // A separate interface fetch used only to build the ID map. The cached interface list
            // is fetched again further down.
            bRetVal = BWCServiceController.GetNetworkInterfaceList(out listNetworkInterfaceInfoTemp, true);
            if (bRetVal == true)
            {
                lock (BWCServiceController._oLockDictionaryNetworkInterfaceInfoIDToNetworkInfo)
                {
                    BWCServiceController._dictionaryNetworkInterfaceInfoIDToNetworkInfo.Clear();

                    // With no network IDs the map stays empty, and every lookup through
                    // GetNetworkInfoForNetworkInterfaceInfoID returns null. Example: a network
                    // with ID 7 and an interface with ID 3 and NetworkInfoID 7 give the entry 3 →
                    // that network.
                    if (listNetworkInterfaceInfoTemp != null && dictionaryNetworkInfoID.Count > 0)
                    {
                        foreach (var networkInterfaceInfo in listNetworkInterfaceInfoTemp)
                        {
                            if (dictionaryNetworkInfoID.ContainsKey(networkInterfaceInfo.NetworkInfoID) == true)
                            {
                                BWCServiceController._dictionaryNetworkInterfaceInfoIDToNetworkInfo[networkInterfaceInfo.ID] = dictionaryNetworkInfoID[networkInterfaceInfo.NetworkInfoID];
                            }
                        }
                    }
                }
            }

            lock (BWCServiceController._oLockListNetworkInterfaceInfo)
            {
                // Clearing only affects references already held to the old list, because the fetch
                // below assigns a new list to the field.
                BWCServiceController._listNetworkInterfaceInfo.Clear();

                // This call uses the wrapper's default retry flag, so it can reconnect on its own
                // before the details loop runs.
                bRetVal = BWCServiceController.GetNetworkInterfaceList(out BWCServiceController._listNetworkInterfaceInfo);
                if (bRetVal == true && BWCServiceController._listNetworkInterfaceInfo != null)
                {
                    lock(BWCServiceController._oLockListNetworkInterfaceInfoCurrentlyConnected)
                    {
                        BWCServiceController._listNetworkInterfaceInfoCurrentlyConnected.Clear();

                        foreach (INetworkInterfaceInfo networkInterfaceInfo in BWCServiceController._listNetworkInterfaceInfo)
                        {
                            // Connected here means the interface has an ID other than -1; the
                            // interface's own Connected flag is not consulted.
                            if (networkInterfaceInfo.ID != -1)
                            {
                                BWCServiceController._listNetworkInterfaceInfoCurrentlyConnected.Add(networkInterfaceInfo);
                            }
                        }
                    }
                }
            }

            // The lock order here is detailed, then detailed-connected, then interface info.
            // GetNetworkInterfaceDetails takes the interface-info lock again, which Monitor allows
            // because this thread already holds it.
            lock (BWCServiceController._oLockListNetworkInterfaceInfoDetailed)
            {
                BWCServiceController._listNetworkInterfaceInfoDetailed.Clear();

                lock (BWCServiceController._oLockListNetworkInterfaceInfoDetailedCurrentlyConnected)
                {
                    BWCServiceController._listNetworkInterfaceInfoDetailedCurrentlyConnected.Clear();

                    lock (BWCServiceController._oLockListNetworkInterfaceInfo)
                    {
                        foreach (INetworkInterfaceInfo networkInterfaceInfo in BWCServiceController._listNetworkInterfaceInfo)
                        {
                            INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed = null;
                            // This goes through the details wrapper with retry. The details call
                            // also copies the display type from the cached interface with the same
                            // MAC address.
                            bRetVal = BWCServiceController.GetNetworkInterfaceDetails(networkInterfaceInfo.MACAddress, out networkInterfaceInfoDetailed);
                            if (bRetVal == true)
                            {
                                BWCServiceController._listNetworkInterfaceInfoDetailed.Add(networkInterfaceInfoDetailed);

                                // Uses the same ID rule as the connected interface list, so the
                                // two connected lists describe the same interfaces.
                                if (networkInterfaceInfo.ID != -1)
                                {
                                    BWCServiceController._listNetworkInterfaceInfoDetailedCurrentlyConnected.Add(networkInterfaceInfoDetailed);
                                }
                            }
                        }
                    }
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Empties every cache, taking each lock on its own with no nesting. ConnectToService calls
        /// it when a connect attempt fails.
        /// </summary>
        private static void ClearCachedData()
        {
            lock (BWCServiceController._oLockListNetworkInfo)
            {
                BWCServiceController._listNetworkInfo.Clear();
            }

            lock (BWCServiceController._oLockListNetworkInfoCurrentlyConnected)
            {
                BWCServiceController._listNetworkInfoCurrentlyConnected.Clear();
            }
            
            lock (BWCServiceController._oLockListNetworkInterfaceInfo)
            {
                BWCServiceController._listNetworkInterfaceInfo.Clear();
            }

            lock (BWCServiceController._oLockListNetworkInterfaceInfoCurrentlyConnected)
            {
                BWCServiceController._listNetworkInterfaceInfoCurrentlyConnected.Clear();
            }

            lock (BWCServiceController._oLockListNetworkInterfaceInfoDetailedCurrentlyConnected)
            {
                BWCServiceController._listNetworkInterfaceInfoDetailedCurrentlyConnected.Clear();
            }

            lock (BWCServiceController._oLockListNetworkInterfaceInfoDetailed)
            {
                BWCServiceController._listNetworkInterfaceInfoDetailed.Clear();
            }

            lock (BWCServiceController._oLockDictionaryNetworkInterfaceInfoIDToNetworkInfo)
            {
                BWCServiceController._dictionaryNetworkInterfaceInfoIDToNetworkInfo.Clear();
            }
        }

        /// <summary>
        /// Builds the whole connection. It creates the top-level manager, reads the version, pulls
        /// each sub-manager from the factory and picks one routing manager by type. Only if every
        /// required manager is present does it set the event listener. Any exception stops the
        /// sequence where it happened and leaves the result false; the caches are then refilled on
        /// success or cleared on failure.
        /// </summary>
        internal static bool ConnectToService()
        {
            bool bRetVal = false;

            // Cleared first so that readers see disconnected for the whole attempt, including when
            // it throws.
            BWCServiceController._bServiceConnected = false;

            try
            {
                BWCServiceController._pIBandwidthControlManager = new MibeNo.BandwidthControlManagerClass();

                if (BWCServiceController._pIBandwidthControlManager != null)
                {
                    BWCServiceController._pIBandwidthControlManager.Initialize(5, 1, 0, "", "");

                    // The version is read right after Initialize, so it is known even if a later
                    // step fails. This is also the first call that can fail once the object has
                    // been created.
                    BWCServiceController.UpdateServiceVersion();

                    BWCServiceController._pIFactoryManager = (MibeNo.IFactoryManager)BWCServiceController._pIBandwidthControlManager.GetFactoryManager();

                    if (BWCServiceController._pIFactoryManager != null)
                    {
                        BWCServiceController._pIRulesManager = (MibeNo.IRulesManager)BWCServiceController._pIFactoryManager.GetRulesManager();
                        BWCServiceController._pICategoriesManager = (MibeNo.ICategoriesManager)BWCServiceController._pIFactoryManager.GetCategoriesManager();
                        BWCServiceController._pINetworkManager = (MibeNo.INetworkManager)BWCServiceController._pIFactoryManager.GetNetworkManager();
                        BWCServiceController._pIConfigurationManager = (MibeNo.IConfigurationManager)BWCServiceController._pIFactoryManager.GetConfigurationManager();
                        BWCServiceController._pISpeedTestManager = (MibeNo.ISpeedTestManager)BWCServiceController._pIFactoryManager.GetSpeedTestManager();
                        BWCServiceController._pIServiceManager = (MibeNo.IServiceManager)BWCServiceController._pIFactoryManager.GetServiceManager();
                        BWCServiceController._pIConfigurationFileManager = (MibeNo.IConfigurationFileManager)BWCServiceController._pIFactoryManager.GetConfigurationFileManager();
                        BWCServiceController._pIMultiInterfaceManager = (MibeNo.IMultiInterfaceManager)BWCServiceController._pIFactoryManager.GetMultiInterfaceManager();
                        BWCServiceController._pIActivityManager = (MibeNo.IActivityManager)BWCServiceController._pIFactoryManager.GetActivityManager();
                        BWCServiceController._pIGroupBoostManager = (MibeNo.IGroupBoostManager)BWCServiceController._pIFactoryManager.GetGroupBoostManager();

                        if (BWCServiceController._pIMultiInterfaceManager != null)
                        {
                            // The reported type decides which routing manager field gets set; the
                            // other field keeps whatever value it had before.
                            int iMultiInterfaceRoutingManagerType = BWCServiceController._pIMultiInterfaceManager.MultiInterfaceRoutingManagerType;

                            switch (iMultiInterfaceRoutingManagerType)
                            {
                                case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType1:
                                    {
                                        BWCServiceController._pIMultiInterfaceRoutingManagerType1 = (MibeNo.IMultiInterfaceRoutingManagerType1)BWCServiceController._pIMultiInterfaceManager.GetMultiInterfaceRoutingManager(iMultiInterfaceRoutingManagerType);
                                    }
                                    break;

                                case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType2:
                                    {
                                        BWCServiceController._pIMultiInterfaceRoutingManagerType2 = (MibeNo.IMultiInterfaceRoutingManagerType2)BWCServiceController._pIMultiInterfaceManager.GetMultiInterfaceRoutingManager(iMultiInterfaceRoutingManagerType);
                                    }
                                    break;

                                default:
                                    {
                                        // SHOULD NEVER GET HERE
                                    }
                                    break;
                            }
                        }
                    }

                    // The connection counts only when every manager is non-null and at least one
                    // routing manager is set. A missing manager or an unknown routing type
                    // therefore leaves the service disconnected even though nothing threw.
                    bool bConnected = BWCServiceController._pIBandwidthControlManager != null &&
                        BWCServiceController._pIFactoryManager != null &&
                        BWCServiceController._pIRulesManager != null &&
                        BWCServiceController._pICategoriesManager != null &&
                        BWCServiceController._pINetworkManager != null &&
                        BWCServiceController._pIConfigurationManager != null &&
                        BWCServiceController._pISpeedTestManager != null &&
                        BWCServiceController._pIServiceManager != null &&
                        BWCServiceController._pIConfigurationFileManager != null &&
                        BWCServiceController._pIMultiInterfaceManager != null &&
                        (BWCServiceController._pIMultiInterfaceRoutingManagerType1 != null || BWCServiceController._pIMultiInterfaceRoutingManagerType2 != null) &&
                        BWCServiceController._pIActivityManager != null &&
                        BWCServiceController._pIGroupBoostManager != null;

                    BWCServiceController._bServiceConnected = bConnected;
                    bRetVal = bConnected;

                    if (bRetVal == true)
                    {
                        // The event listener is attached only after full success, since it depends
                        // on the network manager.
                        BWCServiceController.SetServiceEventListener();
                    }                    
                }
            }
            catch (Exception ex)
            {
                // Service Version Check
                if (ex.HResult == unchecked((int)0x80010110))
                {
                    // Only this one COM error is treated as a version mismatch. It sets the flag
                    // and tries to read the version again; any other exception just leaves the
                    // result false.
                    BWCServiceController._bServiceVersionMismatch = true;

                    // The manager object may still exist at this point, so the version can often
                    // be read even though the connection failed.
                    BWCServiceController.UpdateServiceVersion();
                }
                // EAT THE EXCEPTION - SERVICE NOT RUNNING
            }

            if (bRetVal == true)
            {
                // On success the caches are refilled with retry. On failure they are cleared, so
                // callers never see data from an earlier connection.
                BWCServiceController.RefreshCachedData(true);
            }
            else
            {
                BWCServiceController.ClearCachedData();
            }
            
            return bRetVal;
        }

        /// <summary>
        /// Reads the version straight into the static fields. It returns false when there is no
        /// manager or when the call throws.
        /// </summary>
        private static bool UpdateServiceVersion()
        {
            bool bRetVal = false;

            if (BWCServiceController._pIBandwidthControlManager != null)
            {
                try
                {
                    BWCServiceController._pIBandwidthControlManager.GetVersion(
                        out BWCServiceController._iServerCOMAPIVersionMajor,
                        out BWCServiceController._iServerCOMAPIVersionMinor);

                    bRetVal = true;
                }
                catch (Exception ex)
                {
                    // EAT THE EXCEPTION - SERVICE MAYBE NOT RUNNING
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Starts the out at StateNotInstalled, which is what callers see when the service manager
        /// is missing. The COM integer is cast directly to the enum.
        /// </summary>
        private static bool GetDriverState(out MibeNo.ServiceState eDriverState)
        {
            bool bRetVal = false;

            eDriverState = MibeNo.ServiceState.StateNotInstalled;

            if (BWCServiceController._pIServiceManager != null)
            {
                eDriverState = (MibeNo.ServiceState)BWCServiceController._pIServiceManager.DriverState;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Turns the service's parallel arrays into objects, reading every array at the same index
        /// with the loop length taken from the name array. The out list is assigned only at the
        /// end, so if the COM call throws, the caller gets the empty list the wrapper created.
        /// </summary>
        private static bool GetWin32ServiceList(bool bOnlyActive, out List<IWin32ServiceInfo> listWin32ServiceInfo)
        {
            bool bRetVal = false;

            List<IWin32ServiceInfo> listTemp = new List<IWin32ServiceInfo>();

            if (BWCServiceController._pIServiceManager != null)
            {
                string[] strArrayCaption;
                string[] strArrayDescription;
                string[] strArrayName;
                int[] iArrayServiceType;
                int[] iArrayServiceState;
                // bOnlyActive is passed straight to the service, which decides which services to
                // return.
                BWCServiceController._pIServiceManager.GetWin32ServiceList(bOnlyActive, out strArrayCaption, out strArrayDescription, out strArrayName, out iArrayServiceType, out iArrayServiceState);

                for (int i = 0; i < strArrayName.Length; i++)
                {
                    listTemp.Add(new Win32ServiceInfo(
                        strArrayCaption[i],
                        strArrayDescription[i],
                        strArrayName[i],
                        (MibeNo.ServiceType)iArrayServiceType[i],
                        (MibeNo.ServiceState)iArrayServiceState[i]));
                }

                bRetVal = true;
            }

            listWin32ServiceInfo = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Uses the same parallel-array pattern with the loop length from the SSID array.
        /// GlobalManager._RivetOnly is passed through unchanged as the first argument.
        /// </summary>
        private static bool GetAvailableAccessPointList(out List<IAccessPointInfo> listAccessPointInfo)
        {
            bool bRetVal = false;

            List<IAccessPointInfo> listTemp = new List<IAccessPointInfo>();

            if (BWCServiceController._pINetworkManager != null)
            {
                string[] strArraySSID;
                string[] strArrayNETWORK_INTERFACE_GUID;
                int[] iArrayAP_BSSID;
                int[] iArrayAP_SignalStrength;
                int[] iArrayAP_Band;
                int[] iArrayAP_FrequencyChannelNumber;
                int[] iArrayAP_PhysicalType;
                int[] iArrayAP_RadioType;
                string[] strArrayCOUNTRY_OR_REGION_STRING;
                int[] iArrayAP_UpdateTime;
                int[] iArrayAP_AuthenticationAlgorithm;
                int[] iArrayAP_EncryptionAlgorithm;
                int[] iArrayAP_NetworkInterfaceUpdateTime;
                int[] iArrayAuthenticationAlgorithm;
                int[] iArrayEncryptionAlgorithm;
                int[] iArrayProfileExists;
                int[] iArrayBeaconPeriod;
                int[] iArrayDiscoveryPeriod;

                // The service fills every out array in one call. Each returned array must be at
                // least as long as the SSID array, or the loop below throws into the wrapper.
                BWCServiceController._pINetworkManager.GetAvailableAccessPointList(
                    GlobalManager._RivetOnly,
                    out strArraySSID,
                    out strArrayNETWORK_INTERFACE_GUID,
                    out iArrayAP_BSSID,
                    out iArrayAP_SignalStrength,
                    out iArrayAP_Band,
                    out iArrayAP_FrequencyChannelNumber,
                    out iArrayAP_PhysicalType,
                    out iArrayAP_RadioType,
                    out strArrayCOUNTRY_OR_REGION_STRING,
                    out iArrayAP_UpdateTime,
                    out iArrayAP_AuthenticationAlgorithm,
                    out iArrayAP_EncryptionAlgorithm,
                    out iArrayAP_NetworkInterfaceUpdateTime,
                    out iArrayAuthenticationAlgorithm,
                    out iArrayEncryptionAlgorithm,
                    out iArrayProfileExists,
                    out iArrayBeaconPeriod);

                for (int i = 0; i < strArraySSID.Length; i++)
                {
                    // Band and physical type are cast to their enums; every other field goes into
                    // AccessPointInfo unchanged.
                    listTemp.Add(new AccessPointInfo(
                        strArraySSID[i],
                        strArrayNETWORK_INTERFACE_GUID[i],
                        iArrayAP_BSSID[i],
                        iArrayAP_SignalStrength[i],
                        (MibeNo.APBand)iArrayAP_Band[i],
                        iArrayAP_FrequencyChannelNumber[i],
                        (MibeNo.Dot11PhysicalType)iArrayAP_PhysicalType[i],
                        iArrayAP_RadioType[i],
                        strArrayCOUNTRY_OR_REGION_STRING[i],
                        iArrayAP_UpdateTime[i],
                        iArrayAP_AuthenticationAlgorithm[i],
                        iArrayAP_EncryptionAlgorithm[i],
                        iArrayAP_NetworkInterfaceUpdateTime[i],
                        iArrayAuthenticationAlgorithm[i],
                        iArrayEncryptionAlgorithm[i],
                        iArrayProfileExists[i],
                        iArrayBeaconPeriod[i]));
                }

                bRetVal = true;
            }

            listAccessPointInfo = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Builds connected access point records from parallel arrays, with the loop length from
        /// the SSID array. The connected flag is passed through, not used to filter, so the list
        /// can hold entries whose flag is false.
        /// </summary>
        private static bool GetConnectedAccessPointDetailsList(out List<IAccessPointInfoConnected> listAccessPointInfoConnected)
        {
            bool bRetVal = false;

            List<IAccessPointInfoConnected> listTemp = new List<IAccessPointInfoConnected>();

            if (BWCServiceController._pINetworkManager != null)
            {
                string[] strArraySSID;
                string[] strArrayNETWORK_INTERFACE_GUID;
                string[] strArrayConnectedBSSID;
                int[] iArrayConnectedSignalQuality;
                bool[] bArrayIsConnected;
                int[] iArrayPhysicalType;
                int[] iArrayRadioType;
                int[] iArrayTxRate;
                int[] iArrayRxRate;
                int[] iArrayChannelNumber;
                int[] iArrayBand;
                int[] iArrayBeaconPeriod;
                int[] iArrayDiscoveryPeriod;
                int[] iArrayAuthenticationAlgorithm;
                int[] iArrayEncryptionAlgorithm;

                // One COM call returns the data for every entry. The list is assigned to the out
                // only after the loop finishes.
                BWCServiceController._pINetworkManager.GetConnectedAccessPointDetailsList(
                    out strArraySSID,
                    out strArrayNETWORK_INTERFACE_GUID,
                    out strArrayConnectedBSSID,
                    out iArrayConnectedSignalQuality,
                    out bArrayIsConnected,
                    out iArrayPhysicalType,
                    out iArrayRadioType,
                    out iArrayTxRate,
                    out iArrayRxRate,
                    out iArrayChannelNumber,
                    out iArrayBand,
                    out iArrayBeaconPeriod,
                    out iArrayDiscoveryPeriod,
                    out iArrayAuthenticationAlgorithm);

                for (int i = 0; i < strArraySSID.Length; i++)
                {
                    // Only the physical type is cast to an enum; the band and the rates stay plain
                    // integers.
                    listTemp.Add(new AccessPointInfoConnected(
                        strArraySSID[i],
                        strArrayNETWORK_INTERFACE_GUID[i],
                        strArrayConnectedBSSID[i],
                        iArrayConnectedSignalQuality[i],
                        bArrayIsConnected[i],
                        (MibeNo.Dot11PhysicalType)iArrayPhysicalType[i],
                        iArrayRadioType[i],
                        iArrayTxRate[i],
                        iArrayRxRate[i],
                        iArrayChannelNumber[i],
                        iArrayBand[i],
                        iArrayBeaconPeriod[i],
                        iArrayDiscoveryPeriod[i],
                        iArrayAuthenticationAlgorithm[i]));
                }

                bRetVal = true;
            }

            listAccessPointInfoConnected = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Pairs each interface GUID string with its Wi-Fi state, reading both arrays at the same
        /// index. GlobalManager._RivetOnly is passed through as in the access point list.
        /// </summary>
        private static bool GetAvailableWifiNetworkInterfaceList(out List<IWifiNetworkInterfaceInfo> listWifiNetworkInterfaceInfo)
        {
            bool bRetVal = false;

            List<IWifiNetworkInterfaceInfo> listTemp = new List<IWifiNetworkInterfaceInfo>();

            if (BWCServiceController._pINetworkManager != null)
            {
                string[] strArrayNetworkInterfaceGUIDStrings;
                int[] iArrayWifiInterfaceState;
                BWCServiceController._pINetworkManager.GetAvailableWifiNetworkInterfaceList(
                    GlobalManager._RivetOnly,
                    out strArrayNetworkInterfaceGUIDStrings,
                    out iArrayWifiInterfaceState);

                for (int i = 0; i < strArrayNetworkInterfaceGUIDStrings.Length; i++)
                {
                    listTemp.Add(new WifiNetworkInterfaceInfo(
                        strArrayNetworkInterfaceGUIDStrings[i],
                        (MibeNo.WifiInterfaceState)iArrayWifiInterfaceState[i]));
                }

                bRetVal = true;
            }

            listWifiNetworkInterfaceInfo = listTemp;

            return bRetVal;
        }

		/// <summary>
		/// Reads the category names, then makes one more COM call per category to fetch its rule.
		/// Only hidden, pinned and priority are stored in each CategoryInfo.
		/// </summary>
		private static bool GetCategoryList(out List<ICategoryInfo> listCategoryInfo)
		{
			bool bRetVal = false;

			List<ICategoryInfo> listTemp = new List<ICategoryInfo>();

			if (BWCServiceController._pICategoriesManager != null)
			{
				string[] strArrayCategory;

				BWCServiceController._pICategoriesManager.GetCategoryList(out strArrayCategory);

				for (int i = 0; i < strArrayCategory.Length; i++)
				{
                    bool bHidden = false;
                    bool bPinned = false;
                    int iPriority = 0;
                    int iBandwidthLimitUp = 0;
                    int iBandwidthLimitDown = 0;
                    // This per-category call makes the method cost n + 1 COM calls for n
                    // categories, and an exception on any of them abandons the whole list.
                    BWCServiceController._pICategoriesManager.GetCategoryRule(strArrayCategory[i], out bHidden, out bPinned, out iPriority, out iBandwidthLimitUp, out iBandwidthLimitDown);

                    listTemp.Add(new CategoryInfo(
                        strArrayCategory[i],
                        bHidden,
                        bPinned,
                        iPriority));
                }

				bRetVal = true;
			}

			listCategoryInfo = listTemp;

			return bRetVal;
		}

        /// <summary>
        /// Writes the category's rule by name. Both bandwidth limits are sent as -1 on every
        /// update, whatever values the category had before.
        /// </summary>
        private static bool UpdateCategory(ICategoryInfo categoryInfo)
		{
			bool bRetVal = false;

            if (BWCServiceController._pICategoriesManager != null)
            {
                BWCServiceController._pICategoriesManager.SetCategoryRule(categoryInfo.Name, categoryInfo.Hidden, categoryInfo.Pinned, categoryInfo.Priority,
                    -1, -1);

                bRetVal = true;
            }

			return bRetVal;
		}

        /// <summary>
        /// Returns true as soon as the call has been made; the service does not report whether
        /// anything was cleared.
        /// </summary>
        private static bool ClearCategories()
        {
            bool bRetVal = false;

            if (BWCServiceController._pICategoriesManager != null)
            {
                BWCServiceController._pICategoriesManager.ClearCategories();

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Builds one list with processes first and domains after, both from the rules manager.
        /// Each entry needs a second COM call to read its rule, so n items of one kind cost n + 1
        /// calls. bActive is passed to both list calls.
        /// </summary>
        private static bool GetProcessDomainlist(bool bActive, out List<IProcessDomainInfo> listProcessDomainInfo)
		{
			bool bRetVal = false;

			List<IProcessDomainInfo> listTemp = new List<IProcessDomainInfo>();

			if (BWCServiceController._pIRulesManager != null)
			{
				// 1) GET PROCESS LIST
				{
					string[] strArrayPDDisplayName;
					string[] strArrayPDFilter;
					string[] strArrayPDFileName;
					bool[] bArrayPDActive;
					int[] iArrayPDHitCountOldRules;
					int[] iArrayPDHitCountNewRules;
					long[] iArrayPDLastHitTime;

					long[] iArrayPDBandwidthDown;
					long[] iArrayPDBandwidthUp;
					long[] iArrayPDNetworkInterfaceInfoID;
					int[] iArrayPDBoosted;

					// The last out is declared inline and supplies the latency value for each
					// entry.
					BWCServiceController._pIRulesManager.GetProcessList(
						bActive,
						out strArrayPDDisplayName,
						out strArrayPDFilter,
						out strArrayPDFileName,
                        out bArrayPDActive,
						out iArrayPDHitCountOldRules,
						out iArrayPDHitCountNewRules,
						out iArrayPDLastHitTime,
						out iArrayPDBandwidthDown,
						out iArrayPDBandwidthUp,
						out iArrayPDNetworkInterfaceInfoID,
						out iArrayPDBoosted, out int[] iArrayPDLatencyDown);

					// The loop length comes from the display name array, and every other array is
					// read at the same index.
					for (int i = 0; i < strArrayPDDisplayName.Length; i++)
					{
						string strCategoryNamePD;
						bool bHiddenPD;
						bool bPinnedPD;
                        int iStatePD;
                        int iPriorityPD;
                        int iBandwidthLimitUpPD;
                        int iBandwidthLimitDownPD;
						// The rule lookup is by display name: category, hidden, pinned, priority
						// and limits come from the rule, while hit counts, times, rates, interface
						// ID and boost come from the list arrays.
						BWCServiceController._pIRulesManager.GetProcessRule(strArrayPDDisplayName[i], out strCategoryNamePD, out bHiddenPD, out bPinnedPD, out iPriorityPD, out iBandwidthLimitUpPD, out iBandwidthLimitDownPD);

						listTemp.Add(new ProcessDomainInfo(
							strArrayPDDisplayName[i],
							strCategoryNamePD,
							strArrayPDFilter[i],
							strArrayPDFileName[i],
							ProcessDomainType.eProcess,
                            bArrayPDActive[i],
							iArrayPDHitCountOldRules[i],
							bHiddenPD,
							bPinnedPD,
                            (MibeNo.RuleState)iArrayPDHitCountNewRules[i],
                            iPriorityPD,
                            iBandwidthLimitUpPD,
                            iBandwidthLimitDownPD,
                            iArrayPDLastHitTime[i], iArrayPDBandwidthDown[i],
							iArrayPDBandwidthUp[i],
							iArrayPDNetworkInterfaceInfoID[i],
							iArrayPDBoosted[i], iArrayPDLatencyDown[i]));
					}
				}

				// 2) GET DOMAIN LIST
				{
					string[] strArrayPDDisplayName;
					string[] strArrayPDFilter;
					string[] strArrayPDFileName;
					bool[] bArrayPDActive;
					int[] iArrayPDHitCountOldRules;
					int[] iArrayPDHitCountNewRules;
					long[] iArrayPDLastHitTime;
					long[] iArrayPDBandwidthDown;
					long[] iArrayPDBandwidthUp;
					long[] iArrayPDNetworkInterfaceInfoID;
					int[] iArrayPDBoosted;
					// Same call shape as the process list above, but it returns domains; the
					// variables are re-declared in their own block.
					BWCServiceController._pIRulesManager.GetDomainList(
						bActive,
						out strArrayPDDisplayName,
						out strArrayPDFilter,
						out strArrayPDFileName,
                        out bArrayPDActive,
						out iArrayPDHitCountOldRules,
						out iArrayPDHitCountNewRules,
						out iArrayPDLastHitTime,
						out iArrayPDBandwidthDown,
						out iArrayPDBandwidthUp,
						out iArrayPDNetworkInterfaceInfoID,
						out iArrayPDBoosted, out int[] iArrayPDLatencyDown);

					for (int i = 0; i < strArrayPDDisplayName.Length; i++)
					{
						string strCategoryNamePD;
						bool bHiddenPD;
						bool bPinnedPD;
                        int iStatePD;
                        int iPriorityPD;
                        int iBandwidthLimitUpPD;
                        int iBandwidthLimitDownPD;
						BWCServiceController._pIRulesManager.GetDomainRule(strArrayPDDisplayName[i], out strCategoryNamePD, out bHiddenPD, out bPinnedPD, out iPriorityPD, out iBandwidthLimitUpPD, out iBandwidthLimitDownPD);

						// This matches the process entry except for the eDomain type and the
						// domain rule lookup.
						listTemp.Add(new ProcessDomainInfo(
							strArrayPDDisplayName[i],
							strCategoryNamePD,
							strArrayPDFilter[i],
							strArrayPDFileName[i],
							ProcessDomainType.eDomain,
                            bArrayPDActive[i],
							iArrayPDHitCountOldRules[i],
							bHiddenPD,
							bPinnedPD,
							(MibeNo.RuleState)iArrayPDHitCountNewRules[i],
                            iPriorityPD,
                            iBandwidthLimitUpPD,
                            iBandwidthLimitDownPD,
                            iArrayPDLastHitTime[i], iArrayPDBandwidthDown[i],
							iArrayPDBandwidthUp[i],
							iArrayPDNetworkInterfaceInfoID[i],
							iArrayPDBoosted[i], iArrayPDLatencyDown[i]));
					}
				}

				bRetVal = true;
			}

			listProcessDomainInfo = listTemp;

			return bRetVal;
		}

		/// <summary>
		/// Copies the service's array element by element into a new list, which is assigned to the
		/// out only after the copy.
		/// </summary>
		private static bool GetRecentDomainList(out List<string> listDomains)
		{
			bool bRetVal = false;

			List<string> listTemp = new List<string>();

			if (BWCServiceController._pIRulesManager != null)
			{
				string[] strArray;

				BWCServiceController._pIRulesManager.GetRecentDomainList(out strArray);

				for (int i = 0; i < strArray.Length; i++)
				{
					listTemp.Add(strArray[i]);
				}

				bRetVal = true;
			}

			listDomains = listTemp;

			return bRetVal;
		}

		/// <summary>
		/// Picks the process or domain call by Type; any type other than eProcess goes to the
		/// domain rule. The filter sent to the service is built from the name by
		/// ProcessDomainUtils, not taken from the object.
		/// </summary>
		private static bool UpdateRule(IProcessDomainInfo processDomainInfo)
		{
			bool bRetVal = false;

			if (BWCServiceController._pIRulesManager != null)
			{
				// Only eProcess takes this branch, and every other value is written as a domain
				// rule.
				if (processDomainInfo.Type == ProcessDomainType.eProcess)
				{
					// The filter is rebuilt from the name on every update, so changing the name
					// changes the filter sent.
					string strFilter = ProcessDomainUtils.ProcessToRegex(processDomainInfo.Name);

					BWCServiceController._pIRulesManager.SetProcessRule(processDomainInfo.Name,
																  strFilter,
																  processDomainInfo.Category,
																  processDomainInfo.Hidden,
																  processDomainInfo.Pinned,
                                                                  processDomainInfo.Priority,
                                                                  processDomainInfo.BandwidthLimitUp,
                                                                  processDomainInfo.BandwidthLimitDown);
				}
				else
				{
					string strFilter = ProcessDomainUtils.DomainToRegex(processDomainInfo.Name);

					BWCServiceController._pIRulesManager.SetDomainRule(processDomainInfo.Name,
																 strFilter,
																 processDomainInfo.Category,
																 processDomainInfo.Hidden,
																 processDomainInfo.Pinned,
                                                                  processDomainInfo.Priority,
                                                                  processDomainInfo.BandwidthLimitUp,
                                                                  processDomainInfo.BandwidthLimitDown);
				}

				bRetVal = true;
			}

			return bRetVal;
		}

        /// <summary>
        /// Returns true as soon as the clear call has been made.
        /// </summary>
        private static bool ClearProcessDomainRules()
        {
            bool bRetVal = false;

            if (BWCServiceController._pIRulesManager != null)
            {
                BWCServiceController._pIRulesManager.ClearProcessDomainRules();

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns true as soon as the configuration clear call has been made; the cached lists
        /// here are not touched.
        /// </summary>
        private static bool ClearConfigurationData()
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIConfigurationManager.ClearConfigurationData();

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Starts the out at the invalid type and returns false with that value only when the
        /// configuration manager is null. Otherwise it reads the type from the multi-interface
        /// manager. The routing methods below call this private overload directly, so a failing
        /// read throws into their wrappers.
        /// </summary>
        private static bool GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType)
        {
            bool bRetVal = false;

            iMultiInterfaceRoutingManagerType = (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerTypeInvalid;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                // The value is the same integer ConnectToService switched on to choose a routing
                // manager.
                iMultiInterfaceRoutingManagerType = BWCServiceController._pIMultiInterfaceManager.MultiInterfaceRoutingManagerType;

                bRetVal = true;
            }

            return bRetVal;
        }

        private static bool SetMultiInterfaceRoutingManagerType(int iMultiInterfaceRoutingManagerType)
        {
            bool bRetVal = false;

            return bRetVal;
        }

        /// <summary>
        /// Clears whichever routing manager matches the current type. It returns false when the
        /// type cannot be read, is unknown, or the matching manager is null.
        /// </summary>
        private static bool ClearMultiInterfaceRoutingTypeData()
        {
            bool bRetVal = false;

            int iMultiInterfaceRoutingManagerType = (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerTypeInvalid;
            if (GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType) == true)
            {
                switch (iMultiInterfaceRoutingManagerType)
                {
                    case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType1:
                        {
                            if (BWCServiceController._pIMultiInterfaceRoutingManagerType1 != null)
                            {
                                BWCServiceController._pIMultiInterfaceRoutingManagerType1.Clear();

                                bRetVal = true;
                            }
                        }
                        break;

                    case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType2:
                        {
                            if (BWCServiceController._pIMultiInterfaceRoutingManagerType2 != null)
                            {
                                BWCServiceController._pIMultiInterfaceRoutingManagerType2.Clear();

                                bRetVal = true;
                            }
                        }
                        break;

                    default:
                        {
                            // SHOULD NEVER GET HERE
                        }
                        break;
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Asks the service to clear its own network and interface lists; this class's caches are
        /// left as they are until the next refresh.
        /// </summary>
        private static bool ClearNetworkInfoAndInterfaceLists()
        {
            bool bRetVal = false;

            if (BWCServiceController._pINetworkManager != null)
            {
                BWCServiceController._pINetworkManager.ClearNetworkInfoAndInterfaceLists();

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Checks for a profile by SSID only. bHasProfile stays false whenever the network manager
        /// is missing.
        /// </summary>
        private static bool DoesAcessPointHaveAProfile(IAccessPointInfo accessPointInfo, out bool bHasProfile)
        {
            bool bRetVal = false;

            bHasProfile = false;

            if (BWCServiceController._pINetworkManager != null)
            {
                bHasProfile = BWCServiceController._pINetworkManager.DoesAcessPointHaveAProfile(accessPointInfo.SSID);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Copies the preferred BSSIDs into an array, using an empty array when the list is null,
        /// then asks the network manager to connect by SSID on the given interface. The two
        /// trailing flags are passed as they stand.
        /// </summary>
        private static bool ConnectToAccessPoint(IAccessPointInfo accessPointInfo, List<string> listPreferredBSSID, string strInterfaceGUID)
        {
            bool bRetVal = false;

            int iPreferredBSSIDListLength = 0;
            if (listPreferredBSSID != null)
            {
                iPreferredBSSIDListLength = listPreferredBSSID.Count;
            }

            // The array is built before the manager check, so this copy happens even when no call
            // follows.
            string[] strPreferredBSSIDArray = new string[iPreferredBSSIDListLength];

            for (int i = 0; i < iPreferredBSSIDListLength; i++)
            {
                strPreferredBSSIDArray[i] = listPreferredBSSID[i];
            }

            if (BWCServiceController._pINetworkManager != null)
            {
                // Only the SSID is taken from the access point object; the BSSIDs come from the
                // caller's list.
                BWCServiceController._pINetworkManager.ConnectToAccessPoint(
                    accessPointInfo.SSID,
                    strPreferredBSSIDArray,
                    strInterfaceGUID,
                    false,
                    true);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns 0 and false when the network manager is missing.
        /// </summary>
        private static bool GetMultiStationCount(out int iCount)
        {
            bool bRetVal = false;

            iCount = 0;

            if (BWCServiceController._pINetworkManager != null)
            {
                iCount = BWCServiceController._pINetworkManager.MultiStationCount;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// The count is written to the manager's property without any range check here.
        /// </summary>
        private static bool SetMultiStationCount(int iCount)
        {
            bool bRetVal = false;

            if (BWCServiceController._pINetworkManager != null)
            {
                BWCServiceController._pINetworkManager.MultiStationCount = iCount;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Adds the value as seconds to the Unix epoch. The result has DateTimeKind.Unspecified and
        /// no time-zone conversion. Example: 90 gives one minute thirty seconds after the epoch; a
        /// value too large for TimeSpan or DateTime throws.
        /// </summary>
        private static DateTime TimeT_to_DateTime(long lTimeT)
        {
            // A negative value gives a time before the epoch rather than an error, as long as it
            // stays inside DateTime's range.
            TimeSpan time = TimeSpan.FromSeconds(lTimeT);
            return new DateTime(1970, 1, 1).Add(time);
        }

        /// <summary>
        /// Assigns a fresh list to the out before anything else, so when the out is a field that
        /// field is replaced at once. Entries are added one by one, then sorted and named by
        /// UpdateNetworkInfoList_DisplayName.
        /// </summary>
        private static bool GetNetworkInfoList(out List<INetworkInfo> listNetworkInfo)
        {
            bool bRetVal = false;

            // If the COM call or the loop throws after this point, the caller's variable already
            // holds this list, possibly with some entries added.
            listNetworkInfo = new List<INetworkInfo>();

            if (BWCServiceController._pINetworkManager != null)
            {
				string[] strArrayLAN_MAC_ADDRESS;
				string[] strArrayMetroCONNECTION_NAME;
				int[] iArrayCONNECTION_STATUS;
				bool[] bArrayOVER_LIMIT;
				string[] strArrayLAN_PHYSICAL_TYPE;
				string[] strArrayWAN_PHYSICAL_TYPE;
				long[] lArrayMETRO_DL_SPEED_ESTIMATE;
				long[] lArrayMETRO_UP_SPEED_ESTIMATE;
				long[] lArrayTimeT;

				BWCServiceController._pINetworkManager.GetNetworkInfoList(
					out strArrayLAN_MAC_ADDRESS,
					out strArrayMetroCONNECTION_NAME,
					out iArrayCONNECTION_STATUS,
					out bArrayOVER_LIMIT,
					out strArrayLAN_PHYSICAL_TYPE,
					out strArrayWAN_PHYSICAL_TYPE,
					out lArrayMETRO_DL_SPEED_ESTIMATE,
					out lArrayMETRO_UP_SPEED_ESTIMATE,
					out lArrayTimeT);

				// The loop length comes from the MAC address array, and each time value is
				// converted through TimeT_to_DateTime.
				for (int i = 0; i < strArrayLAN_MAC_ADDRESS.Length; i++)
                {
					INetworkInfo networkInfo = new NetworkInfo(
						strArrayLAN_MAC_ADDRESS[i],
						strArrayMetroCONNECTION_NAME[i],
                        iArrayCONNECTION_STATUS[i],
                        bArrayOVER_LIMIT[i],
						strArrayLAN_PHYSICAL_TYPE[i],
						strArrayWAN_PHYSICAL_TYPE[i],
						lArrayMETRO_DL_SPEED_ESTIMATE[i],
						lArrayMETRO_UP_SPEED_ESTIMATE[i],
						TimeT_to_DateTime(lArrayTimeT[i]));

                    listNetworkInfo.Add(networkInfo);
                }

                // Sorting and naming run on every fetch, so display names are always recomputed
                // from the current set of networks.
                BWCServiceController.UpdateNetworkInfoList_DisplayName(ref listNetworkInfo);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Sorts connected networks first, then walks connected networks and then disconnected
        /// ones. Each gets its Name, or the unknown-network resource string when Name is empty. One
        /// counter spans both passes, and only the second and later unnamed networks get a number.
        /// Example: an unnamed connected network, a named disconnected one and an unnamed
        /// disconnected one become the plain label, its own name, and the label followed by " 2".
        /// </summary>
        private static void UpdateNetworkInfoList_DisplayName(ref List<INetworkInfo> listNetworkInfo)
        {
            // Reorder the list by connect state - connected first
            listNetworkInfo.Sort((networkInfo1, networkInfo2) =>
            {
                int iRetVal = 0;

                if (networkInfo1.Connected != networkInfo2.Connected)
                {
                    // -1 puts a connected network first. Equal flags give 0, and List.Sort is not
                    // stable, so networks with the same flag may change their relative order.
                    iRetVal = networkInfo1.Connected == true ? -1 : 1;
                }

                return iRetVal;
            });

            // Handle default name
            int iDefaultNetworkInfoNameIndex = 0;
            // Two passes, connected first, so connected networks receive the lower numbers.
            for (int i = 0; i < 2; i++)
            {
                bool bConnected;
                if (i == 0)
                {
                    bConnected = true;
                }
                else
                {
                    bConnected = false;
                }

                foreach (var networkInfo in listNetworkInfo)
                {
                    if (networkInfo.Connected == bConnected)
                    {
                        // Every network is renamed on each call, so an earlier display name never
                        // survives a refresh.
                        networkInfo.DisplayName = networkInfo.Name != "" ? networkInfo.Name : Properties.Resource.strUnknownNetwork;
                        if (networkInfo.Name == "")
                        {
                            iDefaultNetworkInfoNameIndex++;
                            // The first unnamed network keeps the bare label, and numbering starts
                            // at 2.
                            if (iDefaultNetworkInfoNameIndex > 1)
                            {
                                networkInfo.DisplayName = networkInfo.DisplayName + " " + iDefaultNetworkInfoNameIndex;
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Builds interface records from parallel arrays, with the loop length taken from the
		/// interface type array. The list is then sorted and labelled by
		/// UpdateNetworkInterfaceList_DisplayType.
		/// </summary>
		private static bool GetNetworkInterfaceList(out List<INetworkInterfaceInfo> listNetworkInterfaceInfo)
		{
			bool bRetVal = false;

			listNetworkInterfaceInfo = new List<INetworkInterfaceInfo>();

			if (BWCServiceController._pINetworkManager != null)
			{

				string[] strArrayLAN_MAC_ADDRESS;
				string[] strArrayInterfaceType;

				int[] iArrayBandwidthDown;
				int[] iArrayBandwidthUp;
				int[] iArrayNetworkInfoID;

                int[] iArray_isConnected;

                BWCServiceController._pINetworkManager.GetNetworkInterfaceList(
					out strArrayLAN_MAC_ADDRESS,
					out strArrayInterfaceType,
					out iArrayBandwidthDown,
					out iArrayBandwidthUp,
					out iArrayNetworkInfoID,
                    out iArray_isConnected);

				// The MAC, bandwidth, network ID and connected arrays are all read at the same
				// index as the type array.
				for (int i = 0; i < strArrayInterfaceType.Length; i++)
                {
					// Only a connected value of 1 counts as connected; any other value gives
					// false.
					NetworkInterfaceInfo networkInterfaceInfo = new NetworkInterfaceInfo(
						strArrayLAN_MAC_ADDRESS[i],
						strArrayInterfaceType[i],
						iArrayBandwidthDown[i],
						iArrayBandwidthUp[i],
						iArrayNetworkInfoID[i],
                        iArray_isConnected[i] == 1);

                    listNetworkInterfaceInfo.Add(networkInterfaceInfo);
				}

                // Labels are recomputed on every fetch, so they always match the current set of
                // interfaces.
                BWCServiceController.UpdateNetworkInterfaceList_DisplayType(ref listNetworkInterfaceInfo);

                bRetVal = true;
			}

			return bRetVal;
		}

        /// <summary>
        /// Uses the same two-pass pattern as the network names, with separate counters for
        /// multi-gig, wired and wireless. The multi-gig device check runs first, so such an
        /// interface gets that label even if it is also wired or wireless. An interface that
        /// matches none keeps its current DisplayNetworkInterfaceType. Example: connected wired,
        /// disconnected wired and connected wireless give the wired label, the wired label plus "
        /// 2", and the wireless label.
        /// </summary>
        private static void UpdateNetworkInterfaceList_DisplayType(ref List<INetworkInterfaceInfo> listNetworkInterfaceInfo)
        {
            // Reorder the list by connect state - connected first
            listNetworkInterfaceInfo.Sort((networkInterfaceInfo1, networkInterfaceInfo2) =>
            {
                int iRetVal = 0;

                if (networkInterfaceInfo1.Connected != networkInterfaceInfo2.Connected)
                {
                    iRetVal = networkInterfaceInfo1.Connected == true ? -1 : 1;
                }

                return iRetVal;
            });

            // Handle default display types
            int iDefaultNetworkInterfaceWiredIndex = 0;
            // Each kind keeps its own counter across both passes, so wired and wireless numbering
            // do not affect each other.
            int iDefaultNetworkInterfaceWirelessIndex = 0;
            int iDefaultNetworkInterfaceMultiGigIndex = 0;
            for (int i = 0; i < 2; i++)
            {
                bool bConnected;
                if (i == 0)
                {
                    bConnected = true;
                }
                else
                {
                    bConnected = false;
                }

                foreach (var networkInterfaceInfo in listNetworkInterfaceInfo)
                {
                    if (networkInterfaceInfo.Connected == bConnected)
                    {
                        // Either of the two listed devices counts as multi-gig, and this test
                        // comes before the wired and wireless tests.
                        if (networkInterfaceInfo.IsDevice(MibeNo.NetworkInterfaceType_Device.eWiFiWiGig)
                            || networkInterfaceInfo.IsDevice(MibeNo.NetworkInterfaceType_Device.eWiFiAtheros_WiGig))
                        {
                            networkInterfaceInfo.DisplayNetworkInterfaceType = Properties.Resource.strKillerNetworkTypeMultiGig;
                            iDefaultNetworkInterfaceMultiGigIndex++;
                            if (iDefaultNetworkInterfaceMultiGigIndex > 1)
                            {
                                networkInterfaceInfo.DisplayNetworkInterfaceType = networkInterfaceInfo.DisplayNetworkInterfaceType + " " + iDefaultNetworkInterfaceMultiGigIndex;
                            }
                        }
                        else if (networkInterfaceInfo.IsWired() == true)
                        {
                            networkInterfaceInfo.DisplayNetworkInterfaceType = Properties.Resource.strKillerNetworkTypeWired;
                            iDefaultNetworkInterfaceWiredIndex++;
                            if (iDefaultNetworkInterfaceWiredIndex > 1)
                            {
                                networkInterfaceInfo.DisplayNetworkInterfaceType = networkInterfaceInfo.DisplayNetworkInterfaceType + " " + iDefaultNetworkInterfaceWiredIndex;
                            }
                        }
                        else
                        {
                            // An interface that is neither multi-gig, wired nor wireless falls
                            // through here and gets no new label.
                            if (networkInterfaceInfo.IsWireless() == true)
                            {
                                networkInterfaceInfo.DisplayNetworkInterfaceType = Properties.Resource.strKillerNetworkTypeWireless;
                                iDefaultNetworkInterfaceWirelessIndex++;
                                if (iDefaultNetworkInterfaceWirelessIndex > 1)
                                {
                                    networkInterfaceInfo.DisplayNetworkInterfaceType = networkInterfaceInfo.DisplayNetworkInterfaceType + " " + iDefaultNetworkInterfaceWirelessIndex;
                                }
                            }
                        }       
                    }
                }
            }
        }

		/// <summary>
		/// Returns details for one interface by MAC address. After building the object it copies
		/// the display type from the cached interface with the same MAC, and leaves it unset when
		/// none is cached. The lock is re-entrant, so RefreshCachedData can call this while it
		/// holds the same lock.
		/// </summary>
		private static bool GetNetworkInterfaceDetails(string strMACAddress, out INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed)
        {
            bool bRetVal = false;
			
			networkInterfaceInfoDetailed = null;

			if (BWCServiceController._pINetworkManager != null)
			{
				string strSignalStrength;
				int iSignalUpdateTime;
				int iSignalRate;
				int iSignalQuality;
                int iIntfConnected;

				string strPhyType;
				string str11dPhyType;
				string strIPv4;
				string strIPv6;
				int iRxRate;
				int iTxRate;

                int iWirelessLinkMode;
				int iAPBand;
				int iChannel;

				BWCServiceController._pINetworkManager.GetNetworkInterfaceDetails(
					strMACAddress,
					out strSignalStrength,
					out iSignalUpdateTime,
					out iSignalRate,
					out iSignalQuality,
					out iIntfConnected,
					out strPhyType,
					out str11dPhyType,
					out strIPv4,
					out strIPv6,
					out iRxRate,
					out iTxRate,
					out iWirelessLinkMode,
					out iAPBand,
					out iChannel);

				// The link mode and band are cast to their enums, and an interface-connected value
				// of 1 is the only one that counts as true.
				networkInterfaceInfoDetailed =
					new NetworkInterfaceInfoDetailed(
						strMACAddress,
						strSignalStrength,
						iSignalUpdateTime,
						iSignalRate,
						iSignalQuality,
                        iIntfConnected == 1,
						strPhyType,
						str11dPhyType,
						strIPv4,
						strIPv6,
						iRxRate,
						iTxRate,
						(MibeNo.WirelessLinkMode)iWirelessLinkMode,
						(MibeNo.APBand)iAPBand,
						iChannel);

				// The display type depends on the cached interface list, so details fetched before
				// the first refresh carry no display type.
				lock (BWCServiceController._oLockListNetworkInterfaceInfo)
				{
					INetworkInterfaceInfo networkInterfaceInfo = BWCServiceController._listNetworkInterfaceInfo.Find(x => x.MACAddress == strMACAddress);
					if (networkInterfaceInfo != null)
					{
						networkInterfaceInfoDetailed.DisplayNetworkInterfaceType = networkInterfaceInfo.DisplayNetworkInterfaceType;
					}
				}

				bRetVal = true;
			}
			
            return bRetVal;
        }
        
        /// <summary>
        /// Sends the network's MAC address and its two bandwidth values to the service; the cached
        /// network objects are not updated here.
        /// </summary>
        private static bool SetNetworkInfoLimits(INetworkInfo networkInfo)
        {
            bool bRetVal = false;

            if (BWCServiceController._pINetworkManager != null)
            {
                BWCServiceController._pINetworkManager.SetNetworkLimits(
                    networkInfo.MACAddress,
                    networkInfo.BandwidthUp,
                    networkInfo.BandwidthDown);

                bRetVal = true;
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Starts both outs at -1, which is the value callers get when the configuration manager is
        /// missing.
        /// </summary>
        private static bool GetDefaultNetworkInterfaceLimits(out long lBandwidthUp, out long lBandwidthDown)
        {
            bool bRetVal = false;

            // -1 is also the value GetCurrentUploadDownloadLimits treats as "use the default", so
            // an unread default yields -1 limits there too.
            lBandwidthUp = -1;
            lBandwidthDown = -1;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIConfigurationManager.GetNetworkBandwidthDefaults(out lBandwidthUp, out lBandwidthDown);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns 0 and false when the configuration manager is missing.
        /// </summary>
        private static bool GetPollInterval(out int iPollInterval)
        {
            bool bRetVal = false;

            iPollInterval = 0;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                iPollInterval = BWCServiceController._pIConfigurationManager.PollInterval;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns an empty string and false when the configuration manager is missing.
        /// </summary>
        private static bool GetHelpBasePath(out string strHelpBasePath)
        {
            bool bRetVal = false;

            strHelpBasePath = "";

            if (BWCServiceController._pIConfigurationManager != null)
            {
                strHelpBasePath = BWCServiceController._pIConfigurationManager.HelpBasePath;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Goes through the object overload, then converts to int and from int to bool, so any
        /// non-zero number becomes true. Example: 1 or 5 give true and 0 gives false, while the
        /// string 'true' fails ToInt32 and makes the method return false.
        /// </summary>
        private static bool GetConfigurationAttribute(string strAttribute, out bool bValue)
        {
            bool bRetVal = false;

            bValue = false;

            object oValue;
            bRetVal = BWCServiceController.GetConfigurationAttribute(strAttribute, out oValue);
            if(bRetVal == true)
            {
                try
                {
                    // Converting to int first is what lets numeric strings such as '1' succeed,
                    // since Convert.ToBoolean would reject them directly.
                    int iTemp = System.Convert.ToInt32(oValue);

                    bValue = System.Convert.ToBoolean(iTemp);
                }
                catch (Exception e)
                {
                    bRetVal = false;
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Converts with Convert.ToString. A null attribute never gets this far, because the object
        /// overload already returns false for it.
        /// </summary>
        private static bool GetConfigurationAttribute(string strAttribute, out string strValue)
        {
            bool bRetVal = false;

            strValue = "";

            object oValue;
            bRetVal = BWCServiceController.GetConfigurationAttribute(strAttribute, out oValue);
            if (bRetVal == true)
            {
                try
                {
                    // Any conversion exception turns into a false result, with the out left as an
                    // empty string.
                    strValue = System.Convert.ToString(oValue);
                }
                catch (Exception e)
                {
                    bRetVal = false;
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Convert.ToInt32 rounds doubles to the nearest integer, with halves going to the even
        /// one, so 2.5 gives 2 and 3.7 gives 4. Text that is not a whole number makes the method
        /// return false.
        /// </summary>
        private static bool GetConfigurationAttribute(string strAttribute, out int iValue)
        {
            bool bRetVal = false;

            iValue = 0;

            object oValue;
            bRetVal = BWCServiceController.GetConfigurationAttribute(strAttribute, out oValue);
            if (bRetVal == true)
            {
                try
                {
                    // On a conversion failure iValue keeps 0 and the result becomes false.
                    iValue = System.Convert.ToInt32(oValue);
                }
                catch (Exception e)
                {
                    bRetVal = false;
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Base overload for the three typed ones. A null value from the service counts as not
        /// found and returns false.
        /// </summary>
        private static bool GetConfigurationAttribute(string strAttribute, out object oValue)
        {
            bool bRetVal = false;

            oValue = null;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                oValue = BWCServiceController._pIConfigurationManager.GetConfigurationAttribute(strAttribute);

                // Only a non-null value counts as found, so an attribute stored with a null value
                // cannot be told apart from a missing one.
                if (oValue != null)
                {
                    bRetVal = true;
                }
            }
            
            return bRetVal;
        }

        /// <summary>
        /// Passes the value object through unchanged; the service decides how to store it.
        /// </summary>
        private static bool SetConfigurationAttribute(string strAttribute, object oValue)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIConfigurationManager.SetConfigurationAttribute(strAttribute, oValue);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns true as soon as the remove call has been made, whether or not the attribute
        /// existed.
        /// </summary>
        private static bool RemoveConfigurationAttribute(string strAttribute)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIConfigurationManager.RemoveConfigurationAttribute(strAttribute);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns false with the flag false when the configuration manager is missing.
        /// </summary>
        private static bool GetBandwidthControlEnabled(out bool bBandwidthControlEnabled)
        {
            bool bRetVal = false;

            bBandwidthControlEnabled = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                bBandwidthControlEnabled = BWCServiceController._pIConfigurationManager.BandwidthControlEnabled;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Writes the flag to the configuration manager's property; it returns true once the write
        /// has not thrown.
        /// </summary>
        private static bool SetBandwidthControlEnabled(bool bBandwidthControlEnabled)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIConfigurationManager.BandwidthControlEnabled = bBandwidthControlEnabled;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Reads the flag from the activity manager. It returns false with the flag false when the
        /// configuration manager is null.
        /// </summary>
        private static bool GetActivityRulesEnabled(out bool bActivityRulesEnabled)
        {
            bool bRetVal = false;

            bActivityRulesEnabled = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                bActivityRulesEnabled = BWCServiceController._pIActivityManager.ActivityRulesEnabled;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Writes the flag to the activity manager once the configuration manager check has passed.
        /// </summary>
        private static bool SetActivityRulesEnabled(bool bActivityRulesEnabled)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIActivityManager.ActivityRulesEnabled = bActivityRulesEnabled;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Starts at the invalid state and casts the manager's integer to GroupBoostState. It
        /// returns false with the invalid state when the configuration manager is null.
        /// </summary>
        private static bool GetGroupBoostEnabledState(out MibeNo.GroupBoostState groupBoostEnabledState)
        {
            bool bRetVal = false;

            groupBoostEnabledState = MibeNo.GroupBoostState.eGroupBoostStateInvalid;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                // The value is read from the group boost manager, not from the configuration
                // manager the check above tests.
                groupBoostEnabledState = (MibeNo.GroupBoostState)BWCServiceController._pIGroupBoostManager.GroupBoostEnabledState;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Converts the enum to its integer value before writing it to the group boost manager.
        /// </summary>
        private static bool SetGroupBoostEnabledState(MibeNo.GroupBoostState groupBoostEnabledState)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIGroupBoostManager.GroupBoostEnabledState = (int)groupBoostEnabledState;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns false with the flag false when the configuration manager is missing.
        /// </summary>
        private static bool GetRunDriver(out bool bRun)
        {
            bool bRetVal = false;

            bRun = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                bRun = BWCServiceController._pIConfigurationManager.RunDriver;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Writes the flag to the configuration manager's property and returns true once the write
        /// has not thrown.
        /// </summary>
        private static bool SetRunDriver(bool bRun)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIConfigurationManager.RunDriver = bRun;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Starts at the invalid mode and casts the manager's integer to the enum. The invalid mode
        /// is what callers see when the manager is missing.
        /// </summary>
        private static bool GetDynamicBandwidthServiceMode(out MibeNo.DynamicBandwidthServiceModeType eDynamicBandwidthServiceModeType)
        {
            bool bRetVal = false;

            eDynamicBandwidthServiceModeType = MibeNo.DynamicBandwidthServiceModeType.DynamicBandwidthServiceModeInvalid;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                eDynamicBandwidthServiceModeType = (MibeNo.DynamicBandwidthServiceModeType)BWCServiceController._pIConfigurationManager.DynamicBandwidthServiceMode;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Sends the mode as its integer value.
        /// </summary>
        private static bool SetDynamicBandwidthServiceMode(MibeNo.DynamicBandwidthServiceModeType eDynamicBandwidthServiceModeType)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIConfigurationManager.DynamicBandwidthServiceMode = (int)eDynamicBandwidthServiceModeType;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns false with the flag false when the configuration manager is missing.
        /// </summary>
        private static bool GetRunAPSuggestionService(out bool bRun)
        {
            bool bRetVal = false;

            bRun = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                bRun = BWCServiceController._pIConfigurationManager.RunAPSuggestionService;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Writes the flag and returns true once the write has not thrown.
        /// </summary>
        private static bool SetRunAPSuggestionService(bool bRun)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIConfigurationManager.RunAPSuggestionService = bRun;

                bRetVal = true;
            }

            return bRetVal;
        }


        /// <summary>
        /// Starts at the invalid type and casts the manager's integer to the enum, so an unknown
        /// integer still becomes an enum value.
        /// </summary>
        private static bool GetRunSpeedTestOnNetworkConnect(out MibeNo.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType)
        {
            bool bRetVal = false;

            eRunSpeedTestOnNetworkConnectType = MibeNo.RunSpeedTestOnNetworkConnectType.RunSpeedTestOnNetworkConnectTypeInvalid;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                eRunSpeedTestOnNetworkConnectType = (MibeNo.RunSpeedTestOnNetworkConnectType)BWCServiceController._pIConfigurationManager.RunSpeedTestOnNetworkConnect;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Sends the setting as its integer value.
        /// </summary>
        private static bool SetRunSpeedTestOnNetworkConnect(MibeNo.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIConfigurationManager.RunSpeedTestOnNetworkConnect = (int)eRunSpeedTestOnNetworkConnectType;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns 0 and false when the configuration manager is missing.
        /// </summary>
        private static bool GetDataCollection(out int iDataCollection)
        {
            bool bRetVal = false;

            iDataCollection = 0;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                iDataCollection = BWCServiceController._pIConfigurationManager.DataCollection;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// The integer is written unchanged; no range is enforced here.
        /// </summary>
        private static bool SetDataCollection(int iDataCollection)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIConfigurationManager.DataCollection = iDataCollection;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns true as soon as the cancel call has been made, whether or not a test was
        /// running.
        /// </summary>
        private static bool CancelSpeedTest()
        {
            bool bRetVal = false;

            if (BWCServiceController._pISpeedTestManager != null)
            {
                BWCServiceController._pISpeedTestManager.Cancel();

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Passes the action and all three parameters through unchanged. When the service manager
        /// is missing, the results stay an empty array rather than null.
        /// </summary>
        private static bool Diagnostics(int iAction, int iParameter1, int iParameter2, string strParameter3, out string[] strArrayDiagnosticsResults)
        {
            bool bRetVal = false;

            // An empty array lets callers loop over the results without a null check even on
            // failure.
            strArrayDiagnosticsResults = new string[0];

            if (BWCServiceController._pIServiceManager != null)
            {
                BWCServiceController._pIServiceManager.Diagnostics(
                    iAction,
                    iParameter1,
                    iParameter2,
                    strParameter3,
                    out strArrayDiagnosticsResults);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Reads the flag from the multi-interface manager. It returns false with the flag false
        /// when the configuration manager is null.
        /// </summary>
        private static bool GetMultiInterfaceEnabled(out bool bMultiInterfaceEnabled)
        {
            bMultiInterfaceEnabled = false;

            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                bMultiInterfaceEnabled = BWCServiceController._pIMultiInterfaceManager.MultiInterfaceEnabled;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Writes the flag to the multi-interface manager once the configuration manager check has
        /// passed.
        /// </summary>
        private static bool SetMultiInterfaceEnabled(bool bMultiInterfaceEnabled)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIMultiInterfaceManager.MultiInterfaceEnabled = bMultiInterfaceEnabled;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Reads the redirection flag from the multi-interface manager under the same configuration
        /// manager check as the enabled flag.
        /// </summary>
        private static bool GetMultiInterfaceSmartRedirectionEnabled(out bool bMultiInterfaceSmartRedirectionEnabled)
        {
            bMultiInterfaceSmartRedirectionEnabled = false;

            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                bMultiInterfaceSmartRedirectionEnabled = BWCServiceController._pIMultiInterfaceManager.MultiInterfaceSmartRedirectionEnabled;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Writes the redirection flag to the multi-interface manager.
        /// </summary>
        private static bool SetMultiInterfaceSmartRedirectionEnabled(bool bMultiInterfaceSmartRedirectionEnabled)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationManager != null)
            {
                BWCServiceController._pIMultiInterfaceManager.MultiInterfaceSmartRedirectionEnabled = bMultiInterfaceSmartRedirectionEnabled;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Reads the priority table from the routing manager that matches the current type, turns
        /// the parallel arrays into objects and sorts them by PriorityNumber ascending. It returns
        /// true only when the MAC array is non-empty, so an empty table, an unknown type or a
        /// missing manager all give false with an empty list. Example: priorities 2, 0 and 1 come
        /// back in the order 0, 1, 2.
        /// </summary>
        private static bool GetMultiInterfacePriorityRouting(bool bActive, out List<IMultiInterfacePriority> listMultiInterfacePriority)
        {
            listMultiInterfacePriority = new List<IMultiInterfacePriority>();

            bool bRetVal = false;

            int iMultiInterfaceRoutingManagerType = (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerTypeInvalid;
            if (GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType) == true)
            {
                int[] iArrayPriorityNumber = null;
                int[] iArrayNetworkInterfaceType_Type = null;
                string[] strArrayMACAddress = null;

                // Both routing manager kinds expose GetPriorityRouting with the same shape, so
                // either fills the same three arrays.
                switch (iMultiInterfaceRoutingManagerType)
                {
                    case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType1:
                        {
                            if (BWCServiceController._pIMultiInterfaceRoutingManagerType1 != null)
                            {
                                BWCServiceController._pIMultiInterfaceRoutingManagerType1.GetPriorityRouting(
                                    bActive,
                                    out iArrayPriorityNumber,
                                    out iArrayNetworkInterfaceType_Type,
                                    out strArrayMACAddress);
                            }
                        }
                        break;

                    case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType2:
                        {
                            if (BWCServiceController._pIMultiInterfaceRoutingManagerType2 != null)
                            {
                                BWCServiceController._pIMultiInterfaceRoutingManagerType2.GetPriorityRouting(
                                    bActive,
                                    out iArrayPriorityNumber,
                                    out iArrayNetworkInterfaceType_Type,
                                    out strArrayMACAddress);
                            }
                        }
                        break;

                    default:
                        {
                            // SHOULD NEVER GET HERE
                        }
                        break;
                }

                // The loop length comes from the MAC array, and the priority and type arrays are
                // read in step with it.
                if (strArrayMACAddress != null && iArrayPriorityNumber != null && strArrayMACAddress.Length > 0)
                {
                    for (int i = 0; i < strArrayMACAddress.Length; i++)
                    {
                        listMultiInterfacePriority.Add(new MultiInterfacePriority(
                            iArrayPriorityNumber[i],
                            (MibeNo.NetworkInterfaceType_Type)iArrayNetworkInterfaceType_Type[i],
                            (string)strArrayMACAddress[i]));
                    }

                    // Sorting here means callers always get ascending priority, whatever order the
                    // service returned.
                    listMultiInterfacePriority.Sort((first, second) =>
                    {
                        return first.PriorityNumber.CompareTo(second.PriorityNumber);
                    });

                    bRetVal = true;
                }
            }
            
            return bRetVal;
        }

        /// <summary>
        /// Sorts the caller's list in place by PriorityNumber, then sends the three fields as
        /// parallel arrays to the routing manager for the current type. A null or empty list
        /// returns false without contacting the service. Example: entries with priorities 3, 1 and
        /// 2 are sent as 1, 2, 3, and the caller's list is left in that order.
        /// </summary>
        private static bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority)
        {
            bool bRetVal = false;

            if (listMultiInterfacePriority != null && listMultiInterfacePriority.Count > 0)
            {
                // The caller's list object itself is reordered, not a copy.
                listMultiInterfacePriority.Sort((first, second) =>
                {
                    return first.PriorityNumber.CompareTo(second.PriorityNumber);
                });

                int[] iArrayPriorityNumber = new int[listMultiInterfacePriority.Count];
                int[] iArrayNetworkInterfaceType_Type = new int[listMultiInterfacePriority.Count];
                string[] strArrayMACAddress = new string[listMultiInterfacePriority.Count];

                for (int i = 0; i < listMultiInterfacePriority.Count; i++)
                {
                    iArrayPriorityNumber[i] = listMultiInterfacePriority[i].PriorityNumber;
                    iArrayNetworkInterfaceType_Type[i] = (int)listMultiInterfacePriority[i].NetworkInterfaceType_Type;
                    strArrayMACAddress[i] = (string)listMultiInterfacePriority[i].MACAddress;
                }

                // The arrays are built before the type is read, so they are discarded when the
                // type is unknown or cannot be read.
                int iMultiInterfaceRoutingManagerType = (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerTypeInvalid;
                if (GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType) == true)
                {
                    switch (iMultiInterfaceRoutingManagerType)
                    {
                        case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType1:
                            {
                                if (BWCServiceController._pIMultiInterfaceRoutingManagerType1 != null)
                                {
                                    BWCServiceController._pIMultiInterfaceRoutingManagerType1.SetPriorityRouting(
                                        iArrayPriorityNumber,
                                        iArrayNetworkInterfaceType_Type,
                                        strArrayMACAddress);

                                    bRetVal = true;
                                }
                            }
                            break;

                        case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType2:
                            {
                                if (BWCServiceController._pIMultiInterfaceRoutingManagerType2 != null)
                                {
                                    BWCServiceController._pIMultiInterfaceRoutingManagerType2.SetPriorityRouting(
                                        iArrayPriorityNumber,
                                        iArrayNetworkInterfaceType_Type,
                                        strArrayMACAddress);

                                    bRetVal = true;
                                }
                            }
                            break;

                        default:
                            {
                                // SHOULD NEVER GET HERE
                            }
                            break;
                    }
                }
            }

            return bRetVal;
        }

		/// <summary>
		/// Only the Type2 routing manager has a type order. Under Type1 the method returns false
		/// with an empty list, as it also does when the array is null or empty.
		/// </summary>
		private static bool GetMultiInterfaceTypeOrder(out List<MibeNo.NetworkInterfaceType_Type> listNetworkInterfaceType_Type)
		{
			listNetworkInterfaceType_Type = new List<MibeNo.NetworkInterfaceType_Type>();

			bool bRetVal = false;

		    int iMultiInterfaceRoutingManagerType = (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerTypeInvalid;
		    if (GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType) == true)
		    {
		        int[] iArrayNetworkInterfaceType_Type = null;
		        switch (iMultiInterfaceRoutingManagerType)
		        {
		            // Type1 has no type order, so its case does nothing and the empty list is
		            // returned.
		            case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType1:
		                break;

		            case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType2:
		                {
		                    if (BWCServiceController._pIMultiInterfaceRoutingManagerType2 != null)
		                    {
		                        BWCServiceController._pIMultiInterfaceRoutingManagerType2.GetTypeOrder(
		                            out iArrayNetworkInterfaceType_Type);
		                    }
		                }
		                break;

		            default:
		                {
		                    // SHOULD NEVER GET HERE
		                }
		                break;
		        }

		        // Returns true only when at least one type came back.
		        if (iArrayNetworkInterfaceType_Type != null && iArrayNetworkInterfaceType_Type.Length > 0)
		        {
		            for (int i = 0; i < iArrayNetworkInterfaceType_Type.Length; i++)
		            {
		                listNetworkInterfaceType_Type.Add((MibeNo.NetworkInterfaceType_Type)iArrayNetworkInterfaceType_Type[i]);
		            }

		            bRetVal = true;
		        }
		    }

			return bRetVal;
		}

		/// <summary>
		/// Sends the enum values as integers to the Type2 routing manager. Under Type1, with a null
		/// or empty list, or with no Type2 manager it returns false and sends nothing.
		/// </summary>
		private static bool SetMultiInterfaceTypeOrder(List<MibeNo.NetworkInterfaceType_Type> listNetworkInterfaceType_Type)
		{
			bool bRetVal = false;

			int iMultiInterfaceRoutingManagerType = (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerTypeInvalid;
			if (GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType) == true)
			{
			    switch (iMultiInterfaceRoutingManagerType)
			    {
			        case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType1:
			            break;

			        case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType2:
			            {
			                // All three conditions must hold before anything is sent; otherwise
			                // the result stays false.
			                if (BWCServiceController._pIMultiInterfaceRoutingManagerType2 != null &&
			                    listNetworkInterfaceType_Type != null &&
			                    listNetworkInterfaceType_Type.Count > 0)
			                {
			                    int[] iArrayNetworkInterfaceType_Type = new int[listNetworkInterfaceType_Type.Count];
			                    for (int i = 0; i < listNetworkInterfaceType_Type.Count; i++)
			                    {
			                        iArrayNetworkInterfaceType_Type[i] = (int)listNetworkInterfaceType_Type[i];
			                    }
			                    BWCServiceController._pIMultiInterfaceRoutingManagerType2.SetTypeOrder(
			                        iArrayNetworkInterfaceType_Type);

			                    bRetVal = true;
			                }
			            }
			            break;

			        default:
			            {
			                // SHOULD NEVER GET HERE
			            }
			            break;
			    }
			}

			return bRetVal;
		}

		/// <summary>
		/// Only the Type2 routing manager has a signal strength minimum. Under Type1 or an unknown
		/// type the result is false with 0.
		/// </summary>
		private static bool GetMultiInterfaceSignalStrengthMinimum(out int iSignalStrengthMinimum)
		{
			bool bRetVal = false;

			iSignalStrengthMinimum = 0;

			int iMultiInterfaceRoutingManagerType = (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerTypeInvalid;
			if (GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType) == true)
			{
				switch (iMultiInterfaceRoutingManagerType)
				{
					case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType1:
					    {
					    }
					    break;

					case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType2:
					    {
					        if (BWCServiceController._pIMultiInterfaceRoutingManagerType2 != null)
					        {
					            iSignalStrengthMinimum = BWCServiceController._pIMultiInterfaceRoutingManagerType2.SignalStrengthMinimum;

					            bRetVal = true;
					        }
					    }
					    break;

					default:
					    {
					        // SHOULD NEVER GET HERE
					    }
					    break;
				}
			}

			return bRetVal;
		}

		/// <summary>
		/// Writes the minimum to the Type2 routing manager only; under Type1 the value is ignored
		/// and the result is false.
		/// </summary>
		private static bool SetMultiInterfaceSignalStrengthMinimum(int iSignalStrengthMinimum)
		{
			bool bRetVal = false;

			int iMultiInterfaceRoutingManagerType = (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerTypeInvalid;
			if (GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType) == true)
			{
				switch (iMultiInterfaceRoutingManagerType)
				{
					case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType1:
					    {
					        
					    }
					    break;

					case (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerType2:
					    {
					        if (BWCServiceController._pIMultiInterfaceRoutingManagerType2 != null)
					        {
					            BWCServiceController._pIMultiInterfaceRoutingManagerType2.SignalStrengthMinimum = iSignalStrengthMinimum;

					            bRetVal = true;
					        }
					    }
					    break;

					default:
					    {
					        // SHOULD NEVER GET HERE
					    }
					    break;
				}
			}

			return bRetVal;
		}

		/// <summary>
		/// Passes the server index through and returns the five server strings. All of them stay
		/// empty when the speed test manager is missing.
		/// </summary>
		private static bool GetSpeedTestServerDetails(int iServerIndex, out string strTargetHostName, out string strHostedBy, out string strServerLocation, out string strDistance, out string strLatency)
        {
            bool bRetVal = false;

            strTargetHostName = "";
            strHostedBy = "";
            strServerLocation = "";
            strDistance = "";
            strLatency = "";

            if (BWCServiceController._pISpeedTestManager != null)
            {
                BWCServiceController._pISpeedTestManager.GetServerDetails(
                    iServerIndex,
                    out strTargetHostName,
                    out strHostedBy,
                    out strServerLocation,
                    out strDistance,
                    out strLatency);

                bRetVal = true;
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Runs a download test on the network identified by networkInfo.ID. A null network returns
        /// false with 0 and makes no call.
        /// </summary>
        private static bool RunDownloadSpeedTest(INetworkInfo networkInfo, out long lBandwidthDown)
        {
            bool bRetVal = false;

            lBandwidthDown = 0;

            if (BWCServiceController._pISpeedTestManager != null && networkInfo != null)
            {
                BWCServiceController._pISpeedTestManager.RunDownloadTest(
                    networkInfo.ID,
                    out lBandwidthDown);

                bRetVal = true;
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Runs an upload test on the network identified by networkInfo.ID, with the same null
        /// handling as the download test.
        /// </summary>
        private static bool RunUploadSpeedTest(INetworkInfo networkInfo, out long lBandwidthUp)
        {
            bool bRetVal = false;

            lBandwidthUp = 0;

            if (BWCServiceController._pISpeedTestManager != null && networkInfo != null)
            {
                BWCServiceController._pISpeedTestManager.RunUploadTest(
                    networkInfo.ID,
                    out lBandwidthUp);

                bRetVal = true;
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Returns false with the flag false when the speed test manager is missing.
        /// </summary>
        private static bool IsSpeedTestRunning(out bool bRunning)
        {
            bool bRetVal = false;

            bRunning = false;

            if (BWCServiceController._pISpeedTestManager != null)
            {
                bRunning = BWCServiceController._pISpeedTestManager.IsRunning;

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns an empty string and false when the configuration file manager is missing.
        /// </summary>
        private static bool GetCurrentProfile(out string strProfile)
        {
            bool bRetVal = false;

            strProfile = "";
            
            if (BWCServiceController._pIConfigurationFileManager != null)
            {
                strProfile = BWCServiceController._pIConfigurationFileManager.CurrentProfile;

                bRetVal = true;
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Writes the profile name to the manager's property and returns true once the write has
        /// not thrown.
        /// </summary>
        private static bool SetCurrentProfile(string strProfile)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationFileManager != null)
            {
                BWCServiceController._pIConfigurationFileManager.CurrentProfile = strProfile;

                bRetVal = true;
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Returns true as soon as the download call has been made; the call's own outcome is not
        /// reported.
        /// </summary>
        private static bool DownloadDataFiles()
        {
            bool bRetVal = false;

            if (BWCServiceController._pIConfigurationFileManager != null)
            {
                BWCServiceController._pIConfigurationFileManager.DownloadDataFiles();

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Forwards ServiceConnection's state changes to this class's subscribers with the original
        /// sender, on whatever thread ServiceConnection raised them.
        /// </summary>
        private static void ServiceConnectionChangedStateCallback(object sender, ServiceConnectionStateEventArgs connectionStateEventArgs)
        {
            if (BWCServiceController.ServiceConnectionChangedState != null)
            {
                BWCServiceController.ServiceConnectionChangedState(sender, connectionStateEventArgs);
            }
        }

        /// <summary>
        /// Returns true as soon as the clear call has been made on the activity manager.
        /// </summary>
        private static bool ClearPriorityConnectionCountTriggeredRules()
        {
            bool bRetVal = false;

            if (BWCServiceController._pIActivityManager != null)
            {
                BWCServiceController._pIActivityManager.ClearPriorityConnectionCountTriggeredRules();

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Each rule is identified by three integers: priority, current port count and previous
        /// port count. The loop length comes from the priority array.
        /// </summary>
        private static bool GetPriorityConnectionCountTriggeredRuleList(out List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredInfo)
        {
            bool bRetVal = false;

            List<IPriorityConnectionCountTriggeredInfo> listTemp = new List<IPriorityConnectionCountTriggeredInfo>();

            if (BWCServiceController._pIActivityManager != null)
            {
                int[] iArrayPriority;
                int[] iArrayCurrentPortCount;
                int[] iArrayPreviousPortCount;

                BWCServiceController._pIActivityManager.GetPriorityConnectionCountTriggeredRuleList(
                    out iArrayPriority,
                    out iArrayCurrentPortCount,
                    out iArrayPreviousPortCount);

                // The two port count arrays are read at the same index as the priority array.
                for (int i = 0; i < iArrayPriority.Length; i++)
                {
                    listTemp.Add(new PriorityConnectionCountTriggeredInfo(
                        iArrayPriority[i],
                        iArrayCurrentPortCount[i],
                        iArrayPreviousPortCount[i]));
                }

                bRetVal = true;
            }

            listPriorityConnectionCountTriggeredInfo = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Looks up one rule by its three keys, then turns the returned names, states and wait
        /// flags into ServiceActionInfo objects.
        /// </summary>
        private static bool GetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, out List<IServiceActionInfo> listServiceActionInfo)
        {
            bool bRetVal = false;

            List<IServiceActionInfo> listTemp = new List<IServiceActionInfo>();

            if (BWCServiceController._pIActivityManager != null)
            {
                string[] strArrayName;
                int[] iArrayServiceState;
                bool[] bArrayWait;

                BWCServiceController._pIActivityManager.GetPriorityConnectionCountTriggeredRule(
                    priorityConnectionCountTriggeredInfo.Priority,
                    priorityConnectionCountTriggeredInfo.CurrentPortCount,
                    priorityConnectionCountTriggeredInfo.PreviousPortCount,
                    out strArrayName,
                    out iArrayServiceState,
                    out bArrayWait);

                for (int i = 0; i < strArrayName.Length; i++)
                {
                    listTemp.Add(new ServiceActionInfo(
                        strArrayName[i],
                        (MibeNo.ServiceState)iArrayServiceState[i],
                        bArrayWait[i]));
                }

                bRetVal = true;
            }

            listServiceActionInfo = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Flattens the action list into three parallel arrays and sends them with the rule's three
        /// keys. When the activity manager is present, listServiceActionInfo must not be null,
        /// because Count() is called on it.
        /// </summary>
        private static bool SetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, List<IServiceActionInfo> listServiceActionInfo)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIActivityManager != null)
            {
                // Count() is evaluated for each array and on each loop test; the list is read in
                // its current order.
                string[] strArrayName = new string[listServiceActionInfo.Count()];
                int[] iArrayServiceState = new int[listServiceActionInfo.Count()];
                bool[] bArrayWait = new bool[listServiceActionInfo.Count()];

                for (int i = 0; i < listServiceActionInfo.Count(); i++)
                {
                    strArrayName[i] = listServiceActionInfo[i].Name;
                    iArrayServiceState[i] = (int)listServiceActionInfo[i].ServiceState;
                    bArrayWait[i] = listServiceActionInfo[i].Wait;
                }

                BWCServiceController._pIActivityManager.SetPriorityConnectionCountTriggeredRule(
                    priorityConnectionCountTriggeredInfo.Priority,
                    priorityConnectionCountTriggeredInfo.CurrentPortCount,
                    priorityConnectionCountTriggeredInfo.PreviousPortCount,
                    strArrayName,
                    iArrayServiceState,
                    bArrayWait);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Identifies the rule to remove by the same three keys used to set it.
        /// </summary>
        private static bool RemovePriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIActivityManager != null)
            {
                BWCServiceController._pIActivityManager.RemovePriorityConnectionCountTriggeredRule(
                    priorityConnectionCountTriggeredInfo.Priority,
                    priorityConnectionCountTriggeredInfo.CurrentPortCount,
                    priorityConnectionCountTriggeredInfo.PreviousPortCount);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns true as soon as the clear call has been made on the group boost manager.
        /// </summary>
        private static bool ClearBoostedGroups()
        {
            bool bRetVal = false;

            if (BWCServiceController._pIGroupBoostManager != null)
            {
                BWCServiceController._pIGroupBoostManager.ClearBoostedGroups();

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Converts the returned priority array to a list. A null array would make ToList throw,
        /// which the wrapper handles like any other failure.
        /// </summary>
        private static bool GetBoostedGroupPriorityList(out List<int> listGroupBoostPriroities)
        {
            bool bRetVal = false;

            listGroupBoostPriroities = new List<int>();

            if (BWCServiceController._pIGroupBoostManager != null)
            {
                int[] iBoostedGroupPriorityList;

                BWCServiceController._pIGroupBoostManager.GetBoostedGroupPriorityList(
                    out iBoostedGroupPriorityList);

                // The out is replaced only after the COM call returns, so a failure leaves the
                // empty list created above.
                listGroupBoostPriroities = iBoostedGroupPriorityList.ToList();

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// The result comes from the null check alone, before the COM call. Each returned action is
        /// built by the factory's priority overload with the same iPriority.
        /// </summary>
        private static bool GetBoostedGroupPriorityActionList(int iPriority, out List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            // A COM exception after this line still propagates to the wrapper; it does not turn
            // the result into false here.
            bool bRetVal = BWCServiceController._pIGroupBoostManager != null;

            List<IGroupBoostActionInfo> listActions = new List<IGroupBoostActionInfo>();

            if (bRetVal)
            {
                string[] strArrayName;
                int[] iArrayServiceStartType;
                int[] iArrayServiceState;
                bool[] bArrayWait;

                BWCServiceController._pIGroupBoostManager.GetBoostedGroupPriorityActionList(
                    iPriority,
                    out strArrayName,
                    out iArrayServiceStartType,
                    out iArrayServiceState,
                    out bArrayWait);

                for (int j = 0; j < strArrayName.Length; j++)
                {
                    listActions.Add(GroupBoostActionInfoFactory.CreateGroupBoostActionInfo(
                        iPriority,
                        strArrayName[j],
                        (MibeNo.ServiceStart)iArrayServiceStartType[j],
                        (MibeNo.ServiceState)iArrayServiceState[j],
                        bArrayWait[j]));
                }
            }

            listGroupBoostActionInfo = listActions;

            return bRetVal;
        }

        /// <summary>
        /// Keeps only the entries of type ePriority whose Priority equals iPriority and sends them
        /// as parallel arrays. The guard tests the list before filtering, so a non-empty list with
        /// no matching entries still sends empty arrays. A null list throws on Count().
        /// </summary>
        private static bool SetBoostedGroupPriorityActionList(int iPriority, List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            bool bRetVal = false;

            // The count test runs on the list as passed, before any filtering.
            if (BWCServiceController._pIGroupBoostManager != null && listGroupBoostActionInfo.Count() > 0)
            {
                // Reassigning the parameter replaces only the local reference; the caller's list
                // is not changed.
                listGroupBoostActionInfo = listGroupBoostActionInfo.Where(x => x.Type == GroupBoostActionInfoType.ePriority && x.Priority == iPriority).ToList();
                string[] strArrayName = new string[listGroupBoostActionInfo.Count()];
                int[] iArrayServiceStartType = new int[listGroupBoostActionInfo.Count()];
                int[] iArrayServiceState = new int[listGroupBoostActionInfo.Count()];
                bool[] bArrayWait = new bool[listGroupBoostActionInfo.Count()];

                for (int j = 0; j < listGroupBoostActionInfo.Count(); j++)
                {
                    if (listGroupBoostActionInfo[j].Type == GroupBoostActionInfoType.ePriority && listGroupBoostActionInfo[j].Priority == iPriority)
                    {
                        strArrayName[j] = listGroupBoostActionInfo[j].ServiceName;
                        iArrayServiceStartType[j] = (int)listGroupBoostActionInfo[j].ServiceStartType;
                        iArrayServiceState[j] = (int)listGroupBoostActionInfo[j].ServiceState;
                        bArrayWait[j] = listGroupBoostActionInfo[j].Wait;                        
                    }
                }

                BWCServiceController._pIGroupBoostManager.SetBoostedGroupPriorityActionList(
                    iPriority,
                    strArrayName,
                    iArrayServiceStartType,
                    iArrayServiceState,
                    bArrayWait);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Clears the actions for one priority and returns true once the call has been made.
        /// </summary>
        private static bool ClearBoostedGroupPriorityActionList(int iPriority)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIGroupBoostManager != null)
            {
                BWCServiceController._pIGroupBoostManager.ClearBoostedGroupPriorityActionList(iPriority);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Converts the returned category array to a list. A null array would make ToList throw
        /// into the wrapper.
        /// </summary>
        private static bool GetBoostedGroupCategoryList(out List<string> listGroupBoostCategories)
        {
            bool bRetVal = false;

            listGroupBoostCategories = new List<string>();

            if (BWCServiceController._pIGroupBoostManager != null)
            {
                string[] strArrayBoostedGroupCategoryList;

                BWCServiceController._pIGroupBoostManager.GetBoostedGroupCategoryList(
                    out strArrayBoostedGroupCategoryList);

                listGroupBoostCategories = strArrayBoostedGroupCategoryList.ToList();

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Same pattern as the priority action list, but keyed by category name; each action is
        /// built by the factory's category overload.
        /// </summary>
        private static bool GetBoostedGroupCategoryActionList(string strCategory, out List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            bool bRetVal = BWCServiceController._pIGroupBoostManager != null;

            List<IGroupBoostActionInfo> listActions = new List<IGroupBoostActionInfo>();

            if (bRetVal)
            {
                string[] strArrayName;
                int[] iArrayServiceStartType;
                int[] iArrayServiceState;
                bool[] bArrayWait;

                BWCServiceController._pIGroupBoostManager.GetBoostedGroupCategoryActionList(
                    strCategory,
                    out strArrayName,
                    out iArrayServiceStartType,
                    out iArrayServiceState,
                    out bArrayWait);

                for (int j = 0; j < strArrayName.Length; j++)
                {
                    listActions.Add(GroupBoostActionInfoFactory.CreateGroupBoostActionInfo(
                        strCategory,
                        strArrayName[j],
                        (MibeNo.ServiceStart)iArrayServiceStartType[j],
                        (MibeNo.ServiceState)iArrayServiceState[j],
                        bArrayWait[j]));
                }
            }

            listGroupBoostActionInfo = listActions;

            return bRetVal;
        }

        /// <summary>
        /// Keeps only entries of type eCategory whose Category equals strCategory, then sends them
        /// as parallel arrays. A non-empty list with no matching entries sends empty arrays.
        /// </summary>
        private static bool SetBoostedGroupCategoryActionList(string strCategory, List<IGroupBoostActionInfo> listGroupBoostActionInfo)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIGroupBoostManager != null && listGroupBoostActionInfo.Count() > 0)
            {
                // The string comparison is ordinal and case-sensitive, so a category differing
                // only in case is filtered out.
                listGroupBoostActionInfo = listGroupBoostActionInfo.Where(x => x.Type == GroupBoostActionInfoType.eCategory && x.Category == strCategory).ToList();
                string[] strArrayName = new string[listGroupBoostActionInfo.Count()];
                int[] iArrayServiceStartType = new int[listGroupBoostActionInfo.Count()];
                int[] iArrayServiceState = new int[listGroupBoostActionInfo.Count()];
                bool[] bArrayWait = new bool[listGroupBoostActionInfo.Count()];

                for (int j = 0; j < listGroupBoostActionInfo.Count(); j++)
                {
                    if (listGroupBoostActionInfo[j].Type == GroupBoostActionInfoType.eCategory && listGroupBoostActionInfo[j].Category == strCategory)
                    {
                        strArrayName[j] = listGroupBoostActionInfo[j].ServiceName;
                        iArrayServiceStartType[j] = (int)listGroupBoostActionInfo[j].ServiceStartType;
                        iArrayServiceState[j] = (int)listGroupBoostActionInfo[j].ServiceState;
                        bArrayWait[j] = listGroupBoostActionInfo[j].Wait;
                    }
                }

                BWCServiceController._pIGroupBoostManager.SetBoostedGroupCategoryActionList(
                    strCategory,
                    strArrayName,
                    iArrayServiceStartType,
                    iArrayServiceState,
                    bArrayWait);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Clears the actions for one category and returns true once the call has been made.
        /// </summary>
        private static bool ClearBoostedGroupCategoryActionList(string strCategory)
        {
            bool bRetVal = false;

            if (BWCServiceController._pIGroupBoostManager != null)
            {
                BWCServiceController._pIGroupBoostManager.ClearBoostedGroupCategoryActionList(strCategory);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Both outs start at -1, which is what callers get when the group boost manager is
        /// missing.
        /// </summary>
        private static bool GetBoostedGroupActiveStastics(out int iCPUUsage, out long lMemoryUsage)
        {
            bool bRetVal = false;

            iCPUUsage = -1;
            lMemoryUsage = -1;

            if (BWCServiceController._pIGroupBoostManager != null)
            {
                int iKernelCPUUsage = 0;
                int iIdleCPUUsage = 0;
                BWCServiceController._pIGroupBoostManager.GetBoostedGroupActiveStastics(
                    out iCPUUsage,
                    out lMemoryUsage,
                    out iKernelCPUUsage,
                    out iIdleCPUUsage);

                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Looks the network up in the interface-to-network map under its lock. It returns null for
        /// an unknown ID or before the first successful refresh.
        /// </summary>
        internal static INetworkInfo GetNetworkInfoForNetworkInterfaceInfoID(int iNetworkInterfaceInfoID)
        {
            INetworkInfo networkInfo = null;
            lock (BWCServiceController._oLockDictionaryNetworkInterfaceInfoIDToNetworkInfo)
            {
                if (BWCServiceController._dictionaryNetworkInterfaceInfoIDToNetworkInfo.ContainsKey(iNetworkInterfaceInfoID) == true)
                {
                    networkInfo = BWCServiceController._dictionaryNetworkInterfaceInfoIDToNetworkInfo[iNetworkInterfaceInfoID];
                }
            }
            return networkInfo;
        }

        /// <summary>
        /// Maps a type to its display label by checking the types in a fixed order: 11AD, 11AC,
        /// LTE, generic wireless, then wired. The first match wins, and anything that matches none
        /// gets the unknown-network label.
        /// </summary>
        internal static string GetNetworkInterfaceStringFromType(MibeNo.NetworkInterfaceType_Type networkInterfaceType_Type)
        {
            // The default label is the same resource string used for unnamed networks.
            string strRetVal = Properties.Resource.strUnknownNetwork;

            NetworkInterfaceType selectNetworkInterfaceType =
                new NetworkInterfaceType(networkInterfaceType_Type, MibeNo.NetworkInterfaceType_Device.NETWORKINTERFACETYPE_DEVICE_UNKNOWN);

            // The device is passed as unknown because only the type matters for choosing the
            // label.
            if (selectNetworkInterfaceType.IsType(MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD))
            {
                strRetVal = Properties.Resource.strKillerNetworkType11AD;
            }
            else if (selectNetworkInterfaceType.IsType(MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC))
            {
                strRetVal = Properties.Resource.strKillerNetworkType11AC;
            }
            else if (selectNetworkInterfaceType.IsType(MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE))
            {
                strRetVal = Properties.Resource.strKillerNetworkTypeLTE;
            }
            else if (selectNetworkInterfaceType.IsType(MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS))
            {
                strRetVal = Properties.Resource.strKillerNetworkTypeWireless;
            }
            else if (selectNetworkInterfaceType.IsType(MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED))
            {
                strRetVal = Properties.Resource.strKillerNetworkTypeWired;
            }

            return strRetVal;
        }

        /// <summary>
        /// Reverses GetNetworkInterfaceStringFromType by exact string comparison with the same
        /// resource labels. A string that matches none gives the enum value 0.
        /// </summary>
        internal static MibeNo.NetworkInterfaceType_Type GetNetworkInterfaceTypeFromString(string strNetworkInterfaceType)
        {
            // The unknown-network label matches none of the checks below, so a string produced for
            // an unknown type maps back to 0.
            MibeNo.NetworkInterfaceType_Type eRetValType = (MibeNo.NetworkInterfaceType_Type)0;
            if (strNetworkInterfaceType == Properties.Resource.strKillerNetworkType11AD)
            {
                eRetValType = MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_11AD;
            }
            else if (strNetworkInterfaceType == Properties.Resource.strKillerNetworkType11AC)
            {
                eRetValType = MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_11AC;
            }
            else if (strNetworkInterfaceType == Properties.Resource.strKillerNetworkTypeLTE)
            {
                eRetValType = MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS_LTE;
            }
            else if (strNetworkInterfaceType == Properties.Resource.strKillerNetworkTypeWireless)
            {
                eRetValType = MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRELESS;
            }
            else if (strNetworkInterfaceType == Properties.Resource.strKillerNetworkTypeWired)
            {
                eRetValType = MibeNo.NetworkInterfaceType_Type.NETWORKINTERFACETYPE_TYPE_WIRED;
            }

            return eRetValType;
        }

        #endregion PUBLIC METHODS

        #region WRAPPERS

        /// <summary>
        /// Pattern used by every internal wrapper below. Call the private overload, which omitting
        /// the retry flag selects, and if it throws, ping the service. Only when the ping fails is
        /// a reconnect tried through ServiceConnection, and only if that succeeds and retry is
        /// still allowed is the wrapper called once more with retry off. An exception while the
        /// service still answers returns false without retrying.
        /// </summary>
        internal static bool RefreshCachedData(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                // With no argument this resolves to the private parameterless overload, not to
                // this method with its default.
                bRetVal = BWCServiceController.RefreshCachedData();
            }
            catch(Exception ex)
            {
                // A successful ping means the service is alive and the failure was something else,
                // so no reconnect is tried.
                if (BWCServiceController.PingService() == false)
                {
                    // The retry passes false, so a second failure ends here and at most one retry
                    // happens per call.
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.RefreshCachedData(false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// On failure the out stays StateNotInstalled unless the retry succeeds.
        /// </summary>
        internal static bool GetDriverState(out MibeNo.ServiceState eDriverState, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            eDriverState = MibeNo.ServiceState.StateNotInstalled;

            try
            {
                bRetVal = BWCServiceController.GetDriverState(out eDriverState);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetDriverState(out eDriverState, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The list variable starts empty, and the private method assigns it only after a complete
        /// read. A failed call therefore returns an empty list, never a partial one.
        /// </summary>
        internal static bool GetWin32ServiceList(bool bOnlyActive, out List<IWin32ServiceInfo> listWin32ServiceInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            List<IWin32ServiceInfo> listTemp = new List<IWin32ServiceInfo>();

            try
            {
                bRetVal = BWCServiceController.GetWin32ServiceList(bOnlyActive, out listTemp);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetWin32ServiceList(bOnlyActive, out listTemp, false);
                }
            }

            listWin32ServiceInfo = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Returns an empty list on failure; the retry after a reconnect overwrites it only when
        /// that second attempt completes.
        /// </summary>
        internal static bool GetAvailableAccessPointList(out List<IAccessPointInfo> listAccessPointInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            List<IAccessPointInfo> listTemp = new List<IAccessPointInfo>();

            try
            {
                bRetVal = BWCServiceController.GetAvailableAccessPointList(out listTemp);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetAvailableAccessPointList(out listTemp, false);
                }
            }

            listAccessPointInfo = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Same wrapper pattern. The connected access point list is empty whenever both attempts
        /// fail.
        /// </summary>
        internal static bool GetConnectedAccessPointDetailsList(out List<IAccessPointInfoConnected> listAccessPointInfoConnected, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            List<IAccessPointInfoConnected> listTemp = new List<IAccessPointInfoConnected>();

            try
            {
                bRetVal = BWCServiceController.GetConnectedAccessPointDetailsList(out listTemp);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetConnectedAccessPointDetailsList(out listTemp, false);
                }
            }

            listAccessPointInfoConnected = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Same wrapper pattern for the Wi-Fi interface list, which is empty on failure.
        /// </summary>
        internal static bool GetAvailableWifiNetworkInterfaceList(out List<IWifiNetworkInterfaceInfo> listWifiNetworkInterfaceInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            List<IWifiNetworkInterfaceInfo> listTemp = new List<IWifiNetworkInterfaceInfo>();

            try
            {
                bRetVal = BWCServiceController.GetAvailableWifiNetworkInterfaceList(out listTemp);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetAvailableWifiNetworkInterfaceList(out listTemp, false);
                }
            }

            listWifiNetworkInterfaceInfo = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Returns an empty category list on failure. A failure on any single category's rule
        /// lookup loses the whole list.
        /// </summary>
        internal static bool GetCategoryList(out List<ICategoryInfo> listCategoryInfo, bool bRetryOnFailure = true)
		{
			bool bRetVal = false;

			List<ICategoryInfo> listTemp = new List<ICategoryInfo>();

			try
			{
				bRetVal = BWCServiceController.GetCategoryList(out listTemp);
			}
			catch (Exception ex)
			{
				if (BWCServiceController.PingService() == false)
				{
					if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
						bRetVal = BWCServiceController.GetCategoryList(out listTemp, false);
				}
			}

			listCategoryInfo = listTemp;

			return bRetVal;
		}

		/// <summary>
		/// Retries the rule write once after a reconnect; the same category object is sent again.
		/// </summary>
		internal static bool UpdateCategory(ICategoryInfo categoryInfo, bool bRetryOnFailure = true)
		{
			bool bRetVal = false;

			try
			{
				bRetVal = BWCServiceController.UpdateCategory(categoryInfo);
			}
			catch (Exception ex)
			{
				if (BWCServiceController.PingService() == false)
				{
					if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
						bRetVal = BWCServiceController.UpdateCategory(categoryInfo, false);
				}
			}

			return bRetVal;
		}

        /// <summary>
        /// Retries the clear once after a reconnect.
        /// </summary>
        internal static bool ClearCategories(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.ClearCategories();
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.ClearCategories(false);
                }
            }

            return bRetVal;
        }

		/// <summary>
		/// Same wrapper pattern, but the combined list always passes through
		/// _processDomainRateTracking, even after a failure, when the processed list is empty.
		/// </summary>
		internal static bool GetProcessDomainlist(bool bActive, out List<IProcessDomainInfo> listProcessDomainInfo, bool bRetryOnFailure = true)
		{
			bool bRetVal = false;

			List<IProcessDomainInfo> listTemp = new List<IProcessDomainInfo>();

			try
			{
				bRetVal = BWCServiceController.GetProcessDomainlist(bActive, out listTemp);
			}
			catch (Exception ex)
			{
				if (BWCServiceController.PingService() == false)
				{
					if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
						bRetVal = BWCServiceController.GetProcessDomainlist(bActive, out listTemp, false);
				}
			}

			// The out is the rate-tracked result, not the raw list from the service.
			listProcessDomainInfo = _processDomainRateTracking.ProcessForRate(listTemp);

			return bRetVal;
		}

		/// <summary>
		/// Returns an empty domain list when both attempts fail.
		/// </summary>
		internal static bool GetRecentDomainList(out List<string> listDomains, bool bRetryOnFailure = true)
		{
			bool bRetVal = false;

			List<string> listTemp = new List<string>();

			try
			{
				bRetVal = BWCServiceController.GetRecentDomainList(out listTemp);
			}
			catch (Exception ex)
			{
				if (BWCServiceController.PingService() == false)
				{
					if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
						bRetVal = BWCServiceController.GetRecentDomainList(out listTemp, false);
				}
			}

			listDomains = listTemp;

			return bRetVal;
		}

		/// <summary>
		/// Retries the process or domain rule write once after a reconnect, with the same object.
		/// </summary>
		internal static bool UpdateRule(IProcessDomainInfo processDomainInfo, bool bRetryOnFailure = true)
		{
			bool bRetVal = false;

			try
			{
				bRetVal = BWCServiceController.UpdateRule(processDomainInfo);
			}
			catch (Exception ex)
			{
				if (BWCServiceController.PingService() == false)
				{
					if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.UpdateRule(processDomainInfo, false);
				}
			}

			return bRetVal;
		}

        /// <summary>
        /// Retries the clear of process and domain rules once after a reconnect.
        /// </summary>
        internal static bool ClearProcessDomainRules(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.ClearProcessDomainRules();
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.ClearProcessDomainRules(false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the configuration clear once after a reconnect.
        /// </summary>
        internal static bool ClearConfigurationData(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.ClearConfigurationData();
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.ClearConfigurationData(false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the routing data clear once; the routing type is read again on the retry.
        /// </summary>
        internal static bool ClearMultiInterfaceRoutingTypeData(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.ClearMultiInterfaceRoutingTypeData();
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.ClearMultiInterfaceRoutingTypeData(false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the service-side list clear once after a reconnect.
        /// </summary>
        internal static bool ClearNetworkInfoAndInterfaceLists(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.ClearNetworkInfoAndInterfaceLists();
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.ClearNetworkInfoAndInterfaceLists(false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Differs from the other wrappers: one specific COM HResult counts as success, with
        /// bHasProfile left false and the retry turned off. The ping still runs, and a failed ping
        /// can still trigger a reconnect, but no second call is made.
        /// </summary>
        internal static bool DoesAcessPointHaveAProfile(IAccessPointInfo accessPointInfo, out bool bHasProfile, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            bHasProfile = false;

            try
            {
                bRetVal = BWCServiceController.DoesAcessPointHaveAProfile(accessPointInfo, out bHasProfile);
            }
            catch (Exception ex)
            {
                // Only a COMException carries the HResult this check looks for; any other
                // exception type skips it.
                System.Runtime.InteropServices.COMException ex2 = ex as System.Runtime.InteropServices.COMException;
                // Clearing the retry flag here is what prevents the second call below for this
                // error.
                if (ex2 != null && ex2.HResult == unchecked((int)0x8000000A))
                {
                    bRetVal = true;
                    bRetryOnFailure = false;
                }

                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.DoesAcessPointHaveAProfile(accessPointInfo, out bHasProfile, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the connect request once after a reconnect, with the same SSID, BSSID list and
        /// interface GUID.
        /// </summary>
        internal static bool ConnectToAccessPoint(IAccessPointInfo accessPointInfo, List<string> listPreferredBSSID, string strInterfaceGUID, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.ConnectToAccessPoint(accessPointInfo, listPreferredBSSID, strInterfaceGUID);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.ConnectToAccessPoint(accessPointInfo, listPreferredBSSID, strInterfaceGUID, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The count stays 0 on failure unless the retry succeeds.
        /// </summary>
        internal static bool GetMultiStationCount(out int iCount, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            iCount = 0;

            try
            {
                bRetVal = BWCServiceController.GetMultiStationCount(out iCount);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetMultiStationCount(out iCount, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the count write once after a reconnect.
        /// </summary>
        internal static bool SetMultiStationCount(int iCount, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetMultiStationCount(iCount);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetMultiStationCount(iCount, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Unlike the list wrappers above, the out goes straight to the private method, which
        /// assigns a new list before reading. An exception partway through can leave the caller
        /// with the entries added so far. RefreshCachedData uses this wrapper with its cache field
        /// as the out.
        /// </summary>
        internal static bool GetNetworkInfoList(out List<INetworkInfo> listNetworkInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

			listNetworkInfo = new List<INetworkInfo>();

			try
			{
				bRetVal = BWCServiceController.GetNetworkInfoList(out listNetworkInfo);
			}
			catch (Exception ex)
			{
				if (BWCServiceController.PingService() == false)
				{
					if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetNetworkInfoList(out listNetworkInfo, false);
				}
			}

            return bRetVal;
        }

        /// <summary>
        /// Passes the out straight through, like the network list wrapper, so the same partial-list
        /// rule applies after an exception.
        /// </summary>
        internal static bool GetNetworkInterfaceList(out List<INetworkInterfaceInfo> listNetworkInterfaceInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

			listNetworkInterfaceInfo = new List<INetworkInterfaceInfo>();

			try
			{
				bRetVal = BWCServiceController.GetNetworkInterfaceList(out listNetworkInterfaceInfo);
			}
			catch (Exception ex)
			{
				if (BWCServiceController.PingService() == false)
				{
					if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetNetworkInterfaceList(out listNetworkInterfaceInfo, false);
				}
			}

            return bRetVal;
        }

        /// <summary>
        /// The details object stays null on failure unless the retry succeeds.
        /// </summary>
        internal static bool GetNetworkInterfaceDetails(string strMACAddress, out INetworkInterfaceInfoDetailed networkInterfaceInfoDetailed, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

			networkInterfaceInfoDetailed = null;

			try
			{
				bRetVal = BWCServiceController.GetNetworkInterfaceDetails(strMACAddress, out networkInterfaceInfoDetailed);
			}
			catch (Exception ex)
			{
				if (BWCServiceController.PingService() == false)
				{
					if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
						bRetVal = BWCServiceController.GetNetworkInterfaceDetails(strMACAddress, out networkInterfaceInfoDetailed, false);
				}
			}

            return bRetVal;
        }

        /// <summary>
        /// Retries the limit write once after a reconnect, with the same network object.
        /// </summary>
        internal static bool SetNetworkInfoLimits(INetworkInfo networkInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetNetworkInfoLimits(networkInfo);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetNetworkInfoLimits(networkInfo, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Both limits stay -1 on failure unless the retry succeeds.
        /// </summary>
        internal static bool GetDefaultNetworkInterfaceLimits(out long lBandwidthUp, out long lBandwidthDown, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            lBandwidthUp = -1;
            lBandwidthDown = -1;

            try
            {
                bRetVal = BWCServiceController.GetDefaultNetworkInterfaceLimits(out lBandwidthUp, out lBandwidthDown);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetDefaultNetworkInterfaceLimits(out lBandwidthUp, out lBandwidthDown, false);                    
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The poll interval stays 0 on failure.
        /// </summary>
        internal static bool GetPollInterval(out int iPollInterval, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            iPollInterval = 0;

            try
            {
                bRetVal = BWCServiceController.GetPollInterval(out iPollInterval);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetPollInterval(out iPollInterval, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The help path stays empty on failure.
        /// </summary>
        internal static bool GetHelpBasePath(out string strHelpBasePath, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            strHelpBasePath = "";

            try
            {
                bRetVal = BWCServiceController.GetHelpBasePath(out strHelpBasePath);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetHelpBasePath(out strHelpBasePath, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Wraps the string overload. The string stays empty when the attribute is missing or the
        /// call fails.
        /// </summary>
        internal static bool GetConfigurationAttribute(string strAttribute, out string strValue, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            strValue = "";

            try
            {
                bRetVal = BWCServiceController.GetConfigurationAttribute(strAttribute, out strValue);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetConfigurationAttribute(strAttribute, out strValue, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Wraps the object overload. The value stays null on failure or when the attribute is
        /// missing.
        /// </summary>
        internal static bool GetConfigurationAttribute(string strAttribute, out object oValue, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            oValue = null;

            try
            {
                bRetVal = BWCServiceController.GetConfigurationAttribute(strAttribute, out oValue);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetConfigurationAttribute(strAttribute, out oValue, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Wraps the bool overload, which already turns conversion errors into false. Only service
        /// exceptions reach this catch.
        /// </summary>
        internal static bool GetConfigurationAttribute(string strAttribute, out bool bValue, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            bValue = false;

            try
            {
                bRetVal = BWCServiceController.GetConfigurationAttribute(strAttribute, out bValue);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetConfigurationAttribute(strAttribute, out bValue, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Wraps the int overload. Conversion errors are handled inside it, so this catch sees only
        /// service exceptions.
        /// </summary>
        internal static bool GetConfigurationAttribute(string strAttribute, out int iValue, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            iValue = 0;

            try
            {
                bRetVal = BWCServiceController.GetConfigurationAttribute(strAttribute, out iValue);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetConfigurationAttribute(strAttribute, out iValue, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the attribute write once after a reconnect, with the same value object.
        /// </summary>
        internal static bool SetConfigurationAttribute(string strAttribute, object oValue, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetConfigurationAttribute(strAttribute, oValue);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetConfigurationAttribute(strAttribute, oValue, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the attribute removal once after a reconnect.
        /// </summary>
        internal static bool RemoveConfigurationAttribute(string strAttribute, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.RemoveConfigurationAttribute(strAttribute);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.RemoveConfigurationAttribute(strAttribute, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The flag stays false on failure.
        /// </summary>
        internal static bool GetBandwidthControlEnabled(out bool bBandwidthControlEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            bBandwidthControlEnabled = false;

            try
            {
                bRetVal = BWCServiceController.GetBandwidthControlEnabled(out bBandwidthControlEnabled);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetBandwidthControlEnabled(out bBandwidthControlEnabled, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the flag write once after a reconnect.
        /// </summary>
        internal static bool SetBandwidthControlEnabled(bool bBandwidthControlEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetBandwidthControlEnabled(bBandwidthControlEnabled);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetBandwidthControlEnabled(bBandwidthControlEnabled, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The activity rules flag stays false on failure.
        /// </summary>
        internal static bool GetActivityRulesEnabled(out bool bActivityRulesEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            bActivityRulesEnabled = false;

            try
            {
                bRetVal = BWCServiceController.GetActivityRulesEnabled(out bActivityRulesEnabled);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetActivityRulesEnabled(out bActivityRulesEnabled, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the activity rules write once after a reconnect.
        /// </summary>
        internal static bool SetActivityRulesEnabled(bool bActivityRulesEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetActivityRulesEnabled(bActivityRulesEnabled);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetActivityRulesEnabled(bActivityRulesEnabled, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The state stays invalid on failure unless the retry succeeds.
        /// </summary>
        internal static bool GetGroupBoostEnabledState(out MibeNo.GroupBoostState groupBoostEnabledState, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            groupBoostEnabledState = MibeNo.GroupBoostState.eGroupBoostStateInvalid;

            try
            {
                bRetVal = BWCServiceController.GetGroupBoostEnabledState(out groupBoostEnabledState);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetGroupBoostEnabledState(out groupBoostEnabledState, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the group boost state write once after a reconnect.
        /// </summary>
        internal static bool SetGroupBoostEnabledState(MibeNo.GroupBoostState groupBoostEnabledState, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetGroupBoostEnabledState(groupBoostEnabledState);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetGroupBoostEnabledState(groupBoostEnabledState, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The run flag stays false on failure.
        /// </summary>
        internal static bool GetRunDriver(out bool bRun, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            bRun = false;

            try
            {
                bRetVal = BWCServiceController.GetRunDriver(out bRun);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetRunDriver(out bRun, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the run flag write once after a reconnect.
        /// </summary>
        internal static bool SetRunDriver(bool bRun, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetRunDriver(bRun);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetRunDriver(bRun, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The mode stays invalid on failure unless the retry succeeds.
        /// </summary>
        internal static bool GetDynamicBandwidthServiceMode(out MibeNo.DynamicBandwidthServiceModeType eDynamicBandwidthServiceModeType, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            eDynamicBandwidthServiceModeType = MibeNo.DynamicBandwidthServiceModeType.DynamicBandwidthServiceModeInvalid;

            try
            {
                bRetVal = BWCServiceController.GetDynamicBandwidthServiceMode(out eDynamicBandwidthServiceModeType);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetDynamicBandwidthServiceMode(out eDynamicBandwidthServiceModeType, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the mode write once after a reconnect.
        /// </summary>
        internal static bool SetDynamicBandwidthServiceMode(MibeNo.DynamicBandwidthServiceModeType eDynamicBandwidthServiceModeType, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetDynamicBandwidthServiceMode(eDynamicBandwidthServiceModeType);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetDynamicBandwidthServiceMode(eDynamicBandwidthServiceModeType, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The run flag stays false on failure.
        /// </summary>
        internal static bool GetRunAPSuggestionService(out bool bRun, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            bRun = false;

            try
            {
                bRetVal = BWCServiceController.GetRunAPSuggestionService(out bRun);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetRunAPSuggestionService(out bRun, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the flag write once after a reconnect.
        /// </summary>
        internal static bool SetRunAPSuggestionService(bool bRun, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetRunAPSuggestionService(bRun);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetRunAPSuggestionService(bRun, false);
                }
            }

            return bRetVal;
        }
        
        /// <summary>
        /// The setting stays invalid on failure unless the retry succeeds.
        /// </summary>
        internal static bool GetRunSpeedTestOnNetworkConnect(out MibeNo.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            eRunSpeedTestOnNetworkConnectType = MibeNo.RunSpeedTestOnNetworkConnectType.RunSpeedTestOnNetworkConnectTypeInvalid;

            try
            {
                bRetVal = BWCServiceController.GetRunSpeedTestOnNetworkConnect(out eRunSpeedTestOnNetworkConnectType);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetRunSpeedTestOnNetworkConnect(out eRunSpeedTestOnNetworkConnectType, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the setting write once after a reconnect.
        /// </summary>
        internal static bool SetRunSpeedTestOnNetworkConnect(MibeNo.RunSpeedTestOnNetworkConnectType eRunSpeedTestOnNetworkConnectType, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetRunSpeedTestOnNetworkConnect(eRunSpeedTestOnNetworkConnectType);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetRunSpeedTestOnNetworkConnect(eRunSpeedTestOnNetworkConnectType, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The value stays 0 on failure.
        /// </summary>
        internal static bool GetDataCollection(out int iDataCollection, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            iDataCollection = 0;

            try
            {
                bRetVal = BWCServiceController.GetDataCollection(out iDataCollection);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetDataCollection(out iDataCollection, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the value write once after a reconnect.
        /// </summary>
        internal static bool SetDataCollection(int iDataCollection, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetDataCollection(iDataCollection);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetDataCollection(iDataCollection, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the cancel once after a reconnect.
        /// </summary>
        internal static bool CancelSpeedTest(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.CancelSpeedTest();
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.CancelSpeedTest(false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The results stay an empty array on failure, and the retry sends the same action and
        /// parameters.
        /// </summary>
        internal static bool Diagnostics(int iAction, int iParameter1, int iParameter2, string strParameter3, out string[] strArrayDiagnosticsResults, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            strArrayDiagnosticsResults = new string[0];

            try
            {
                bRetVal = BWCServiceController.Diagnostics(
                    iAction,
                    iParameter1,
                    iParameter2,
                    strParameter3,
                    out strArrayDiagnosticsResults);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.Diagnostics(
                            iAction,
                            iParameter1,
                            iParameter2,
                            strParameter3,
                            out strArrayDiagnosticsResults,
                            false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The flag stays false on failure.
        /// </summary>
        internal static bool GetMultiInterfaceEnabled(out bool bMultiInterfaceEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            bMultiInterfaceEnabled = false;

            try
            {
                bRetVal = BWCServiceController.GetMultiInterfaceEnabled(out bMultiInterfaceEnabled);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetMultiInterfaceEnabled(out bMultiInterfaceEnabled, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the flag write once after a reconnect.
        /// </summary>
        internal static bool SetMultiInterfaceEnabled(bool bMultiInterfaceEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetMultiInterfaceEnabled(bMultiInterfaceEnabled);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetMultiInterfaceEnabled(bMultiInterfaceEnabled, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The redirection flag stays false on failure.
        /// </summary>
        internal static bool GetMultiInterfaceSmartRedirectionEnabled(out bool bMultiInterfaceSmartRedirectionEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            bMultiInterfaceSmartRedirectionEnabled = false;

            try
            {
                bRetVal = BWCServiceController.GetMultiInterfaceSmartRedirectionEnabled(out bMultiInterfaceSmartRedirectionEnabled);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetMultiInterfaceSmartRedirectionEnabled(out bMultiInterfaceSmartRedirectionEnabled, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the redirection flag write once after a reconnect.
        /// </summary>
        internal static bool SetMultiInterfaceSmartRedirectionEnabled(bool bMultiInterfaceSmartRedirectionEnabled, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetMultiInterfaceSmartRedirectionEnabled(bMultiInterfaceSmartRedirectionEnabled);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetMultiInterfaceSmartRedirectionEnabled(bMultiInterfaceSmartRedirectionEnabled, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The type stays invalid on failure unless the retry succeeds.
        /// </summary>
        internal static bool GetMultiInterfaceRoutingManagerType(out int iMultiInterfaceRoutingManagerType, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            iMultiInterfaceRoutingManagerType = (int)MibeNo.MultiInterfaceRoutingManagerType.MultiInterfaceRoutingManagerTypeInvalid;

            try
            {
                bRetVal = BWCServiceController.GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetMultiInterfaceRoutingManagerType(out iMultiInterfaceRoutingManagerType, false);
                }
            }

            return bRetVal;
        }

        internal static bool SetMultiInterfaceRoutingManagerType(int iMultiInterfaceRoutingManagerType, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            return bRetVal;
        }

        /// <summary>
        /// The list stays empty on failure, and it is also empty when the service returns no
        /// entries.
        /// </summary>
        internal static bool GetMultiInterfacePriorityRouting(bool bActive, out List<IMultiInterfacePriority> listMultiInterfacePriority, bool bRetryOnFailure = true)
        {
            listMultiInterfacePriority = new List<IMultiInterfacePriority>();

            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.GetMultiInterfacePriorityRouting(bActive, out listMultiInterfacePriority);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetMultiInterfacePriorityRouting(bActive, out listMultiInterfacePriority, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the priority write once. The caller's list has already been sorted in place by
        /// the first attempt.
        /// </summary>
        internal static bool SetMultiInterfacePriorityRouting(List<IMultiInterfacePriority> listMultiInterfacePriority, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetMultiInterfacePriorityRouting(listMultiInterfacePriority);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetMultiInterfacePriorityRouting(listMultiInterfacePriority, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The type order list stays empty on failure and under the Type1 routing manager.
        /// </summary>
        internal static bool GetMultiInterfaceTypeOrder(out List<MibeNo.NetworkInterfaceType_Type> listNetworkInterfaceType_Type, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            listNetworkInterfaceType_Type = new List<MibeNo.NetworkInterfaceType_Type>();

            try
            {
                bRetVal = BWCServiceController.GetMultiInterfaceTypeOrder(out listNetworkInterfaceType_Type);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetMultiInterfaceTypeOrder(out listNetworkInterfaceType_Type, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the type order write once after a reconnect.
        /// </summary>
        internal static bool SetMultiInterfaceTypeOrder(List<MibeNo.NetworkInterfaceType_Type> listNetworkInterfaceType_Type, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetMultiInterfaceTypeOrder(listNetworkInterfaceType_Type);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetMultiInterfaceTypeOrder(listNetworkInterfaceType_Type, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The minimum stays 0 on failure and under the Type1 routing manager.
        /// </summary>
        internal static bool GetMultiInterfaceSignalStrengthMinimum(out int iSignalStrengthMinimum, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            iSignalStrengthMinimum = 0;

            try
            {
                bRetVal = BWCServiceController.GetMultiInterfaceSignalStrengthMinimum(out iSignalStrengthMinimum);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetMultiInterfaceSignalStrengthMinimum(out iSignalStrengthMinimum, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the minimum write once after a reconnect.
        /// </summary>
        internal static bool SetMultiInterfaceSignalStrengthMinimum(int iSignalStrengthMinimum, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetMultiInterfaceSignalStrengthMinimum(iSignalStrengthMinimum);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetMultiInterfaceSignalStrengthMinimum(iSignalStrengthMinimum, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the clear of triggered rules once after a reconnect.
        /// </summary>
        internal static bool ClearPriorityConnectionCountTriggeredRules(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.ClearPriorityConnectionCountTriggeredRules();
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.ClearPriorityConnectionCountTriggeredRules(false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns an empty rule list when both attempts fail.
        /// </summary>
        internal static bool GetPriorityConnectionCountTriggeredRuleList(out List<IPriorityConnectionCountTriggeredInfo> listPriorityConnectionCountTriggeredInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            List<IPriorityConnectionCountTriggeredInfo> listTemp = new List<IPriorityConnectionCountTriggeredInfo>();

            try
            {
                bRetVal = BWCServiceController.GetPriorityConnectionCountTriggeredRuleList(out listTemp);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetPriorityConnectionCountTriggeredRuleList(out listTemp, false);
                }
            }

            listPriorityConnectionCountTriggeredInfo = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Returns an empty action list when both attempts fail.
        /// </summary>
        internal static bool GetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, out List<IServiceActionInfo> listServiceActionInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            List<IServiceActionInfo> listTemp = new List<IServiceActionInfo>();

            try
            {
                bRetVal = BWCServiceController.GetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, out listTemp);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, out listTemp, false);
                }
            }

            listServiceActionInfo = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Retries the rule write once after a reconnect, with the same keys and actions.
        /// </summary>
        internal static bool SetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, List<IServiceActionInfo> listServiceActionInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, listServiceActionInfo);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetPriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, listServiceActionInfo, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the removal once after a reconnect.
        /// </summary>
        internal static bool RemovePriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.RemovePriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.RemovePriorityConnectionCountTriggeredRule(priorityConnectionCountTriggeredInfo, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the clear of boosted groups once after a reconnect.
        /// </summary>
        internal static bool ClearBoostedGroups(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.ClearBoostedGroups();
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.ClearBoostedGroups(false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns an empty priority list when both attempts fail.
        /// </summary>
        internal static bool GetBoostedGroupPriorityList(out List<int> listGroupBoostPriroities, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            List<int> listTemp = new List<int>();

            try
            {
                bRetVal = BWCServiceController.GetBoostedGroupPriorityList(out listTemp);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetBoostedGroupPriorityList(out listTemp, false);
                }
            }

            listGroupBoostPriroities = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Returns an empty action list when both attempts fail.
        /// </summary>
        internal static bool GetBoostedGroupPriorityActionList(int iPriority, out List<IGroupBoostActionInfo> listGroupBoostActionInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            List<IGroupBoostActionInfo> listTemp = new List<IGroupBoostActionInfo>();

            try
            {
                bRetVal = BWCServiceController.GetBoostedGroupPriorityActionList(iPriority, out listTemp);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetBoostedGroupPriorityActionList(iPriority, out listTemp, false);
                }
            }

            listGroupBoostActionInfo = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Retries the filtered write once; the caller's list is filtered again on the retry.
        /// </summary>
        internal static bool SetBoostedGroupPriorityActionList(int iPriority, List<IGroupBoostActionInfo> listGroupBoostActionInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetBoostedGroupPriorityActionList(iPriority, listGroupBoostActionInfo);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetBoostedGroupPriorityActionList(iPriority, listGroupBoostActionInfo, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the per-priority clear once after a reconnect.
        /// </summary>
        internal static bool ClearBoostedGroupPriorityActionList(int iPriority, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.ClearBoostedGroupPriorityActionList(iPriority);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.ClearBoostedGroupPriorityActionList(iPriority, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns an empty category list when both attempts fail.
        /// </summary>
        internal static bool GetBoostedGroupCategoryList(out List<string> listGroupBoostCategories, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            List<string> listTemp = new List<string>();

            try
            {
                bRetVal = BWCServiceController.GetBoostedGroupCategoryList(out listTemp);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetBoostedGroupCategoryList(out listTemp, false);
                }
            }

            listGroupBoostCategories = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Returns an empty action list when both attempts fail.
        /// </summary>
        internal static bool GetBoostedGroupCategoryActionList(string strCategory, out List<IGroupBoostActionInfo> listGroupBoostActionInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            List<IGroupBoostActionInfo> listTemp = new List<IGroupBoostActionInfo>();

            try
            {
                bRetVal = BWCServiceController.GetBoostedGroupCategoryActionList(strCategory, out listTemp);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetBoostedGroupCategoryActionList(strCategory, out listTemp, false);
                }
            }

            listGroupBoostActionInfo = listTemp;

            return bRetVal;
        }

        /// <summary>
        /// Retries the filtered category write once after a reconnect.
        /// </summary>
        internal static bool SetBoostedGroupCategoryActionList(string strCategory, List<IGroupBoostActionInfo> listGroupBoostActionInfo, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetBoostedGroupCategoryActionList(strCategory, listGroupBoostActionInfo);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetBoostedGroupCategoryActionList(strCategory, listGroupBoostActionInfo, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Retries the per-category clear once after a reconnect.
        /// </summary>
        internal static bool ClearBoostedGroupCategoryActionList(string strCategory, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.ClearBoostedGroupCategoryActionList(strCategory);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.ClearBoostedGroupCategoryActionList(strCategory, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Both values stay -1 on failure unless the retry succeeds.
        /// </summary>
        internal static bool GetBoostedGroupActiveStastics(out int iCPUUsage, out long lMemoryUsage, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            iCPUUsage = -1;
            lMemoryUsage = -1;

            try
            {
                bRetVal = BWCServiceController.GetBoostedGroupActiveStastics(out iCPUUsage, out lMemoryUsage);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetBoostedGroupActiveStastics(out iCPUUsage, out lMemoryUsage, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// All five strings stay empty on failure unless the retry succeeds.
        /// </summary>
        internal static bool GetSpeedTestServerDetails(int iServerIndex, out string strTargetHostName, out string strHostedBy, out string strServerLocation, out string strDistance, out string strLatency, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            strTargetHostName = "";
            strHostedBy = "";
            strServerLocation = "";
            strDistance = "";
            strLatency = "";

            try
            {
                bRetVal = BWCServiceController.GetSpeedTestServerDetails(iServerIndex, out strTargetHostName, out strHostedBy, out strServerLocation, out strDistance, out strLatency);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetSpeedTestServerDetails(iServerIndex, out strTargetHostName, out strHostedBy, out strServerLocation, out strDistance, out strLatency, false);
                }
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Retries the download test once after a reconnect. The result stays 0 if both attempts
        /// fail.
        /// </summary>
        internal static bool RunDownloadSpeedTest(INetworkInfo networkInfo, out long lBandwidthDown, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            lBandwidthDown = 0;

            try
            {
                bRetVal = BWCServiceController.RunDownloadSpeedTest(networkInfo, out lBandwidthDown);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.RunDownloadSpeedTest(networkInfo, out lBandwidthDown, false);
                }
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Retries the upload test once after a reconnect. The result stays 0 if both attempts
        /// fail.
        /// </summary>
        internal static bool RunUploadSpeedTest(INetworkInfo networkInfo, out long lBandwidthUp, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            lBandwidthUp = 0;

            try
            {
                bRetVal = BWCServiceController.RunUploadSpeedTest(networkInfo, out lBandwidthUp);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.RunUploadSpeedTest(networkInfo, out lBandwidthUp, false);
                }
            }

            return bRetVal;
        }
        
        /// <summary>
        /// The running flag stays false on failure.
        /// </summary>
        internal static bool IsSpeedTestRunning(out bool bRunning, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            bRunning = false;

            try
            {
                bRetVal = BWCServiceController.IsSpeedTestRunning(out bRunning);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.IsSpeedTestRunning(out bRunning, false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// The profile stays empty on failure.
        /// </summary>
        internal static bool GetCurrentProfile(out string strProfile, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            strProfile = "";
            
            try
            {
                bRetVal = BWCServiceController.GetCurrentProfile(out strProfile);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.GetCurrentProfile(out strProfile, false);
                }
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Retries the profile write once after a reconnect.
        /// </summary>
        internal static bool SetCurrentProfile(string strProfile, bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.SetCurrentProfile(strProfile);
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.SetCurrentProfile(strProfile, false);
                }
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Retries the data file download once after a reconnect.
        /// </summary>
        internal static bool DownloadDataFiles(bool bRetryOnFailure = true)
        {
            bool bRetVal = false;

            try
            {
                bRetVal = BWCServiceController.DownloadDataFiles();
            }
            catch (Exception ex)
            {
                if (BWCServiceController.PingService() == false)
                {
                    if (ServiceConnection.ReConnectToService() == true && bRetryOnFailure == true)
                        bRetVal = BWCServiceController.DownloadDataFiles(false);
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns a shallow copy taken under the list's lock, so callers can loop over it while a
        /// refresh replaces the cache. The element objects are shared with the cache.
        /// </summary>
        internal static List<INetworkInfo> GetNetworkInfoList()
        {
            lock (BWCServiceController._oLockListNetworkInfo)
            {
                List<INetworkInfo> listCopy = BWCServiceController._listNetworkInfo.ToList<INetworkInfo>();

                return listCopy;
            }
        }

        /// <summary>
        /// Returns a shallow copy of the detailed list taken under its own lock.
        /// </summary>
        internal static List<INetworkInterfaceInfoDetailed> GetNetworkInterfaceInfoDetailedList()
        {
            lock (BWCServiceController._oLockListNetworkInterfaceInfoDetailed)
            {
                List<INetworkInterfaceInfoDetailed> listCopy = BWCServiceController._listNetworkInterfaceInfoDetailed.ToList<INetworkInterfaceInfoDetailed>();

                return listCopy;
            }
        }

        /// <summary>
        /// Returns a shallow copy of the interface list, with connected interfaces first as the
        /// last fetch sorted them.
        /// </summary>
        internal static List<INetworkInterfaceInfo> GetNetworkInterfaceInfoList()
        {
            lock (BWCServiceController._oLockListNetworkInterfaceInfo)
            {
                List<INetworkInterfaceInfo> listCopy = BWCServiceController._listNetworkInterfaceInfo.ToList<INetworkInterfaceInfo>();

                return listCopy;
            }
        }

        /// <summary>
        /// Returns a shallow copy of the networks whose Connected flag was true at the last
        /// refresh.
        /// </summary>
        internal static List<INetworkInfo> GetCurrentlyConnectedNetworkInfoList()
        {
            lock (BWCServiceController._oLockListNetworkInfoCurrentlyConnected)
            {
                List<INetworkInfo> listCopy = BWCServiceController._listNetworkInfoCurrentlyConnected.ToList<INetworkInfo>();

                return listCopy;
            }
        }

        /// <summary>
        /// Returns a shallow copy of the interfaces whose ID was not -1 at the last refresh.
        /// </summary>
        internal static List<INetworkInterfaceInfo> GetCurrentlyConnectedNetworkInterfaceInfoList()
        {
            lock (BWCServiceController._oLockListNetworkInterfaceInfoCurrentlyConnected)
            {
                List<INetworkInterfaceInfo> listCopy = BWCServiceController._listNetworkInterfaceInfoCurrentlyConnected.ToList<INetworkInterfaceInfo>();

                return listCopy;
            }
        }

        /// <summary>
        /// Returns a shallow copy of the details for interfaces whose ID was not -1.
        /// </summary>
        internal static List<INetworkInterfaceInfoDetailed> GetCurrentlyConnectedNetworkInterfaceInfoDetailedList()
        {
            lock (BWCServiceController._oLockListNetworkInterfaceInfoDetailedCurrentlyConnected)
            {
                List<INetworkInterfaceInfoDetailed> listCopy = BWCServiceController._listNetworkInterfaceInfoDetailedCurrentlyConnected.ToList<INetworkInterfaceInfoDetailed>();

                return listCopy;
            }
        }

        /// <summary>
        /// Resolves through the cached map, so it returns false with -1 for an unknown ID or before
        /// the first refresh.
        /// </summary>
        internal static bool GetNetworkInfoIDFromNetworkInterfaceInfoID(int iNetworkInterfaceInfoID, out int iNetworkInfoID)
        {
            bool bRetVal = false;

            iNetworkInfoID = -1;

            INetworkInfo networkInfo = GetNetworkInfoForNetworkInterfaceInfoID(iNetworkInterfaceInfoID);
            if (networkInfo != null)
            {
                iNetworkInfoID = networkInfo.ID;
                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Resolves each direction separately: a network limit of -1 falls back to the default from
        /// the last refresh, which is itself -1 if never read. It always returns true, and a null
        /// network leaves both outs at -1. Example: BandwidthUp -1 with a default of 5000 gives
        /// 5000, and BandwidthDown 2000 gives 2000.
        /// </summary>
        internal static bool GetCurrentUploadDownloadLimits(INetworkInfo networkInfo, out long lUploadLimit, out long lDownloadLimit)
        {
            lUploadLimit = -1;
            lDownloadLimit = -1;

            bool bRetVal = true;

            if (networkInfo != null)
            {
                // Only exactly -1 triggers the fallback; any other value, including 0, is used as
                // it is.
                if (networkInfo.BandwidthUp == -1)
                {
                    lUploadLimit = BWCServiceController._lDefaultBandwidthUpLimit;
                }
                else
                {
                    lUploadLimit = networkInfo.BandwidthUp;
                }

                if (networkInfo.BandwidthDown == -1)
                {
                    lDownloadLimit = BWCServiceController._lDefaultBandwidthDownLimit;
                }
                else
                {
                    lDownloadLimit = networkInfo.BandwidthDown;
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Needs a process or domain with an interface ID other than -1 that maps to a cached
        /// network. Each direction is rate × 100 / limit, truncated to int, and 0 when the limit is
        /// 0 or less. Example: a rate of 250 against a limit of 1000 gives 25, and a rate above the
        /// limit gives more than 100.
        /// </summary>
        internal static bool GetCurrentPercentageBandwidthUsage(IProcessDomainInfo processDomainInfo, out int iCurrentPercentageBandwidthUsageUp, out int iCurrentPercentageBandwidthUsageDown)
        {
            bool bRetVal = false;

            iCurrentPercentageBandwidthUsageUp = 0;
            iCurrentPercentageBandwidthUsageDown = 0;

            if (processDomainInfo != null && processDomainInfo.NetworkInterfaceInfoID != -1)
            {
                INetworkInfo networkInfo = GetNetworkInfoForNetworkInterfaceInfoID(processDomainInfo.NetworkInterfaceInfoID);
                if (networkInfo != null)
                {
                    long lUploadLimit = 0;
                    long lDownloadLimit = 0;
                    bRetVal = GetCurrentUploadDownloadLimits(networkInfo, out lUploadLimit, out lDownloadLimit);
                    if (bRetVal == true)
                    {
                        // The rate is multiplied by 100 before dividing, so small rates are not
                        // lost to integer truncation. A limit still at -1 counts as 0 or less and
                        // yields 0.
                        iCurrentPercentageBandwidthUsageUp = lUploadLimit > 0 ? (int)((processDomainInfo.BandwidthUp.Rate * 100) / (lUploadLimit)) : 0;
                        iCurrentPercentageBandwidthUsageDown = lDownloadLimit > 0 ? (int)((processDomainInfo.BandwidthDown.Rate * 100) / (lDownloadLimit)) : 0;
                    }
                }
            }
            
            return bRetVal;
        }

        /// <summary>
        /// Forwards to the rate tracker, so turning it on or off affects the next
        /// GetProcessDomainlist result.
        /// </summary>
        internal static bool EnableRateTracking { get { return _processDomainRateTracking.EnableRateTracking; } set { _processDomainRateTracking.EnableRateTracking = value; } }

        #endregion WRAPPERS
    }
}
