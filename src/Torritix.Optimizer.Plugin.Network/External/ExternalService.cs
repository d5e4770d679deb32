/*
 * Bridges the plugin's named settings to a network service object held in the static
 * Network._ExpressConnect and to a chain of bandwidth-control (BWC) managers that InitializeBWC
 * builds. GetSettingValue and SetSettingValue switch on a property name and route each request to
 * a private property. That property reads or writes the service, the BWC managers, or the cached
 * values in Settings.Settings, and it persists cache changes through Persist.PullAndSaveSettings.
 * Both entry points first call StartupOurServices, which starts Windows services and, when the
 * network service start succeeds, rebuilds every BWC manager with force. Accessor failures are
 * mostly logged and turned into defaults, while invalid or read-only requests throw
 * PluginSettingException. The OnActivate, OnDeactivate, OnStart and OnStop lifecycle calls apply
 * or remove the network configuration, and the telemetry methods turn comma-separated access point
 * strings and summary statistics into ordered key/value events.
 */
using Torritix.Obviria.Logger;
using Torritix.Obviria.FrameworkCore.Serialization;
using System;
using System.Reflection;
using System.Text;
using ExpressConnectApi;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MibeNo;
using System.Threading;
using AnalyticsDataAcess;
using System.ServiceProcess;
using System.IO;
using RalveZa.Contract.Telemetry;
using System.Runtime.Serialization.Json;
using Torritix.Obviria.Configuration;

namespace NetworkPlugin.External
{
    /// <summary>
    /// Holds two kinds of state. The BWC manager references are filled as a chain from one
    /// BandwidthControlManager by InitializeBWC and cleared together by ReleaseBWC. A static
    /// analytics accessor is shared by every instance. Most private properties follow the same
    /// shape: check the target for null, make one call, and on any exception log and fall back to a
    /// default such as false, 0, "0" or an empty JSON array.
    /// </summary>
    public class ExternalService : IExternalService
    {
        /// <summary>
        /// Path of the activity log database. The %programdata% token is expanded by
        /// Environment.ExpandEnvironmentVariables before the path reaches the AnalyticsDataAcess
        /// constructor, both in this initializer and in OnStart.
        /// </summary>
        internal readonly static string strRivetActivityLogDB = "%programdata%\\RivetNetworks\\ExpressConnect\\ActivityLog\\ActivityLog.db";
        /// <summary>
        /// Static, so one accessor is shared by every ExternalService instance. It is created with
        /// the class, disposed and set to null by OnStop, and recreated by OnStart, so any code
        /// that reads it between those calls has to handle null.
        /// </summary>
        internal static IAnalyticsDataAcess _AnalyticsDataAcess = new AnalyticsDataAcess.AnalyticsDataAcess(Environment.ExpandEnvironmentVariables(strRivetActivityLogDB));
        /// <summary>
        /// Logger passed to the constructor. A null logger is accepted, which is why nearly every
        /// log call in this class is wrapped in a null check.
        /// </summary>
        private readonly ILog _Logger;
        /// <summary>
        /// The manager fields below form a chain: the bandwidth control manager supplies the
        /// factory manager, and the factory manager supplies the config, rules, network,
        /// multi-interface and categories managers. InitializeBWC fills them in that order, and
        /// ReleaseBWC sets all of them back to null at once.
        /// </summary>
        internal IBandwidthControlManager _pIBandwidthControlManager;
        internal IFactoryManager _pIFactoryManager;
        internal MibeNo.ConfigurationManager _pConfigManager;
        internal IRulesManager _pIRulesManager;
        internal INetworkManager _pINetworkManager;
        internal IMultiInterfaceManager _pIMultiInterfaceManager;
        internal ICategoriesManager _pICategoriesManager;
        /// <summary>
        /// Statistics captured by the last PollSendECNS_Telemetry call that finished without an
        /// exception. Null until the first poll; IsDifferent compares new statistics against it.
        /// </summary>
        private ExpressConnectApi.TelemtrySummaryStats _LastPerformanceSummaryStats = null;

        // service availability control
        private readonly bool _SET_SERVICES_TO_MANUAL = true;

        // Cache for discovered Isp list
        private Dictionary<string, Isp> _dictSsid2Isp;
        /// <summary>
        /// Rank of each telemetry key used by SortTelemetryKVPList. Lower ranks go first, and keys
        /// missing from this table get the table's Count (33 entries here), so they sort after
        /// every listed key. Keys built with the " (old)" suffix by ExtractAPInfo_CSV2KVP are
        /// listed too, which puts the previous access point's fields after the new ones. "Signal
        /// Quality (old)" and "QBSS Load (old)" share rank 31.
        /// </summary>
        private static Dictionary<string, int> _TelemetryKeySendOrder = new Dictionary<string, int>()
        {
            {"GUID", 0},
            {"Network/AP Score", 1},
            {"Network/AP Score Gain %", 2},
            {"Adapter", 3},
            {"SSID", 4},
            {"BSSID", 5},
            {"RSSI", 6},
            {"Band", 7},
            {"Channel Number", 8},
            {"Channel Width", 9},
            {"WiFi Standard", 10},
            {"Station Count", 11},
            {"MUMIMO", 12},
            {"Uplink Rate", 13},
            {"Downlink Rate", 14},
            {"Max Data Rate", 15},
            {"Signal Quality", 16},
            {"QBSS Load", 17},
            {"Network/AP Score (old)", 18},
            {"SSID (old)", 19},
            {"BSSID (old)", 20},
            {"RSSI (old)", 21},
            {"Band (old)", 22},
            {"Channel Number (old)", 23},
            {"Channel Width (old)", 24},
            {"WiFi Standard (old)", 25},
            {"Station Count (old)", 26},
            {"MUMIMO (old)", 27},
            {"Uplink Rate (old)", 28},
            {"Downlink Rate (old)", 29},
            {"Max Data Rate (old)", 30},
            {"Signal Quality (old)", 31},
            {"QBSS Load (old)", 31}
        };
        //
        // Constructor.
        //
        public ExternalService(ILog Logger)
        {
            // Stores the logger and also registers it with Art.SetLogger. If SetLogger throws, the
            // failure is logged and construction still completes.
            try
            {
                this._Logger = Logger;
                Torritix.Obviria.Logger.Art.SetLogger(this._Logger);
            }
            catch (Exception ex)
            {
                // _Logger is assigned before SetLogger runs, so a failure inside SetLogger can
                // still be reported through it.
                if (null != this._Logger)
                {
                    this._Logger.Error("ExternalService - exception: " + ex.Message);
                }
            }
        }
        //
        // Destructor.
        //
        ~ExternalService()
        {
        }
        // ------------------------------------------------------------
        // Service Controller
        // ------------------------------------------------------------
        private readonly int MAX_DO_STRING_LENGTH = 8189;

        /// <summary>
        /// Starts the named Windows service and reports whether the start request went through. A
        /// service that is already running or start-pending returns true at once, without a Start
        /// call. With block set, the method polls Status once a second and gives up after waitMs
        /// when waitMs is positive, so 10000 allows at most ten polls. A wait that ends before
        /// Running still returns true. Only an exception, such as an unknown service name or
        /// missing rights, returns false.
        /// </summary>
        private bool StartService(string svcname, bool block = false, int waitMs = 3000)
        {
            ServiceController sc = new ServiceController(svcname);

            try
            {
                // StartPending counts as success so that a second caller does not issue Start
                // while the service is still coming up; ServiceController.Start throws for a
                // service that is already starting or running.
                if (ServiceControllerStatus.Running == sc.Status || ServiceControllerStatus.StartPending == sc.Status)
                {
                    return true;
                }

                // ServiceController.Start returns without waiting for the service to run. Waiting
                // happens only in the block branch below.
                sc.Start();

                string str = "ExternalService.StartService: Started service '" + svcname + "' - status '" + sc.Status.ToString() + "'";
                if (null != this._Logger) { this._Logger.Info(str); }

                // Blocking is opt-in. StartupOurServices uses it only for the APS service, with a
                // 10000 ms limit.
                if (block)
                {
                    int totalWaitInMs = 0;
                    while (sc.Status != ServiceControllerStatus.Running)
                    {
                        str = "ExternalService.StartService: Waiting on start of service '" + svcname + "' - status '" + sc.Status.ToString() + "'";
                        if (null != this._Logger) { this._Logger.Info(str); }
                        Thread.Sleep(1000);

                        totalWaitInMs += 1000;
                        // A waitMs of zero or less disables the limit, so the loop then runs until
                        // Status reads Running.
                        if (waitMs > 0 && totalWaitInMs >= waitMs)
                        {
                            break;
                        }
                    }
                }

                // true here means the start was requested, not that the service reached Running.
                return true;
            }
            catch (Exception ex)
            {
                string ErrorText = "ExternalService.StartService: Starting service '" + svcname + "' failed! " + ex.Message;
                if (null != this._Logger) { this._Logger.Error(ErrorText); }
            }

            return false;
        }

        /// <summary>
        /// Stops the named service and returns true when it stopped, was already stopped, or is
        /// stopping. With setManual, the start type is first switched to manual through
        /// ChangeServiceConfig on the controller's handle, unless it is already Manual. A failure
        /// there is only logged, and the stop still goes ahead.
        /// </summary>
        private bool StopService(string svcname, bool setManual = false)
        {
            ServiceController sc = new ServiceController(svcname);

            try
            {
                string str;
                if (setManual && sc.StartType != ServiceStartMode.Manual)
                {
                    try
                    {
                        // uint.MaxValue is passed for the service type and error control so those
                        // stay unchanged, and 3 is passed for the start type, matching the Manual
                        // check above. The null strings and IntPtr.Zero also leave those fields as
                        // they are.
                        bool isChanged = NativeMethods.ChangeServiceConfig(sc.ServiceHandle.DangerousGetHandle(),
                                                                            uint.MaxValue,
                                                                            3u,
                                                                            uint.MaxValue,
                                                                            null, null, IntPtr.Zero,
                                                                            null, null, null, null);
                        if (!isChanged)
                        {
                            // The Win32 error code is logged as a raw number. The method continues
                            // to the stop step either way.
                            int lastError = Marshal.GetLastWin32Error();
                            string str1 = string.Format("ExternalService.StopService: ChangeServiceConfig service '{0}' failed! {1}", svcname, lastError);
                            if (null != this._Logger) { this._Logger.Error(str1); }
                        }
                    }
                    catch (Exception exInner)
                    {
                        string str1 = "ExternalService.StopService: ChangeServiceConfig service '" + svcname + "' - Exception " + exInner.Message;
                        if (null != this._Logger) { this._Logger.Error(str1); }
                    }
                }

                // Stopped or StopPending counts as done, so Stop is not called for a service that
                // is already on its way down; ServiceController.Stop throws for a stopped service.
                if (ServiceControllerStatus.Stopped == sc.Status || ServiceControllerStatus.StopPending == sc.Status)
                {
                    str = "ExternalService.StopService: service '" + svcname + "' - already stopped/stopping - status '" + sc.Status.ToString() + "'";
                    if (null != this._Logger) { this._Logger.Error(str); }
                    return true;
                }

                // Stop returns without waiting for the Stopped state, and this method does not
                // wait either.
                sc.Stop();

                str = "ExternalService.StopService: Stopped service '" + svcname + "' - status '" + sc.Status.ToString() + "'";
                if (null != this._Logger) { this._Logger.Error(str); }
                return true;
            }
            catch (Exception ex)
            {
                string str = "ExternalService.StopService: Stop service '" + svcname + "' failed! " + ex.Message;
                if (null != this._Logger) { this._Logger.Error(str); }
            }

            return false;
        }

        /// <summary>
        /// Starts the network service without waiting, then the analytics, APS and dbwm services.
        /// Only the APS start blocks, for up to ten seconds. The results of the last three starts
        /// are not checked. When the network service start succeeds, InitializeBWC(true) replaces
        /// every BWC manager. Because GetSettingValue, SetSettingValue and
        /// NetworkState_SetTrue_Helper all call this method, each of those calls rebuilds the
        /// chain.
        /// </summary>
        private void StartupOurServices()
        {
            // start critical networking services
            bool ncrtOk = StartService(NetworkPlugin.Network._ecNetworkService, false, 3000);

            // try to start these 
            StartService(NetworkPlugin.Network._ecAnalyticsService);
            // This is the only start that blocks, polling at most ten times at one-second
            // intervals before the BWC step below runs.
            StartService(NetworkPlugin.Network._ecAPSService, true, 10000);
            StartService(NetworkPlugin.Network._dbwmsvc);

            // poke the BWC service
            if (ncrtOk)
            {
                // Passing true replaces the managers even when they already exist. forced_reinit
                // becomes true whenever a bandwidth control manager was already present, and that
                // suppresses most of InitializeBWC's info logging.
                this.InitializeBWC(true);
            }
        }

        private void StopOurServices(bool setManual = false)
        {
        }
        // ------------------------------------------------------------
        public void OnActivate()
        {
            // The cached network state decides the direction. When it is true, the whole enabled
            // configuration is reapplied from the cached settings; otherwise StopOurServices runs
            // with the manual flag.
            if ((bool)NetworkPlugin.Settings.Settings.CacheOfNetworkState.Value)
            {
                this.NetworkState_SetTrue_Helper();
            }
            else
            {
                // A false network state is applied here only through StopOurServices; the feature
                // flags on the service are not touched in this branch.
                this.StopOurServices(_SET_SERVICES_TO_MANUAL);
            }
        }

        public void OnDeactivate()
        {
            // Deactivation and OnStop share DisableAndStopServices, so both switch the features
            // off when the cached state is on.
            this.DisableAndStopServices();
        }

        public void OnStart()
        {
            // hang on to it like rust on steel
            if (null == _AnalyticsDataAcess)
            {
                // OnStop sets the static accessor to null, so OnStart must recreate it before
                // PollSendECNS_Telemetry or GetMachineGuid can read analytics data again.
                _AnalyticsDataAcess = new AnalyticsDataAcess.AnalyticsDataAcess(Environment.ExpandEnvironmentVariables(strRivetActivityLogDB));
            }
        }

        public void OnStop()
        {
            // Features are switched off before the analytics accessor is released. Because
            // _AnalyticsDataAcess is static, disposing it here affects every instance.
            this.DisableAndStopServices();

            // release analytics data
            if (null != _AnalyticsDataAcess)
            {
                _AnalyticsDataAcess.Dispose();
                // Setting the field to null after Dispose lets OnStart and the null checks
                // elsewhere detect the released state.
                _AnalyticsDataAcess = null;
            }
        }

        private void DisableAndStopServices()
        {
            // NetworkState_SetFalse_Helper disables the features but leaves CacheOfNetworkState
            // unchanged, so the stored network state stays true and a later OnActivate turns
            // everything back on. The true argument also clears every priority application rule.
            if ((bool)NetworkPlugin.Settings.Settings.CacheOfNetworkState.Value)
            {
                this.NetworkState_SetFalse_Helper(true);
            }

            // stop our service, forced
            this.StopOurServices(_SET_SERVICES_TO_MANUAL);
        }

        public void ClearPriorityApplicationBWC()
        {
            // The PriorityApplicationBWCValue setter treats "0" as a clear command, so this
            // removes all process and domain rules instead of adding a rule for a process named 0.
            this.PriorityApplicationBWCValue = "0";
        }

        /// <summary>
        /// The Synchronized attribute locks on this instance, so building here cannot interleave
        /// with ReleaseBWC clearing. Each manager is created only when it is missing, or always
        /// when force is true, and only when its parent exists. The order is: bandwidth control
        /// manager, then the factory manager from it, then the config, rules, categories, network
        /// and multi-interface managers from the factory. A failure at any step is logged and
        /// leaves in place whatever was built so far.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void InitializeBWC(bool force = false)
        {
            bool forced_reinit = false;
            try
            {
                // The single | evaluates both sides and ORs them, which gives the same result as
                // || here: create the manager when it is missing or when forced.
                if (this._pIBandwidthControlManager == null | force)
                {
                    // forced_reinit is true only for a forced call that replaces an existing
                    // manager. It mutes the success logs here and the detailed logs in
                    // DiscoverGateways; error logs still appear.
                    forced_reinit = this._pIBandwidthControlManager != null;

                    this._pIBandwidthControlManager = new BandwidthControlManager();
                    if (null == this._pIBandwidthControlManager)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error(string.Format("{0}: failed to create _pIBandwidthControlManager [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                        }
                    }
                    else
                    {
                        // The manager is initialized before any child manager is requested from
                        // it. The argument values are passed through unchanged.
                        _pIBandwidthControlManager.Initialize(5,
                                                                1,
                                                                0,
                                                                "",
                                                                "");

                        // The success log is written only on a first build, not on a forced
                        // rebuild. The error logs above ignore forced_reinit.
                        if (false == forced_reinit && null != this._Logger)
                        {
                            this._Logger.Info(string.Format("{0}: _pIBandwidthControlManager Initialized [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                        }
                    }
                }

                // C# gives | higher precedence than &&, so this reads as (missing or forced) and
                // the bandwidth control manager exists. The same pattern guards each child manager
                // below, with the factory manager as the parent.
                if (this._pIFactoryManager == null | force && this._pIBandwidthControlManager != null)
                {
                    // The returned object is cast to the interface. If it does not implement
                    // IFactoryManager, the cast throws, the outer catch logs it, and the later
                    // managers stay as they were.
                    this._pIFactoryManager = (IFactoryManager)_pIBandwidthControlManager.GetFactoryManager();
                    if (null == this._pIFactoryManager)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error(string.Format("{0}: failed to create _pIFactoryManager [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                        }
                    }
                    else if (false == forced_reinit && null != this._Logger)
                    {
                        this._Logger.Info(string.Format("{0}: _pIFactoryManager created [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                    }
                }

                // All five children below come from the same factory manager, so a null factory
                // manager leaves every one of them untouched.
                if (this._pConfigManager == null | force && this._pIFactoryManager != null)
                {
                    // The cast targets the concrete MibeNo.ConfigurationManager class rather than
                    // an interface, so any other type returned by the factory fails the cast and
                    // is logged by the outer catch.
                    this._pConfigManager = (MibeNo.ConfigurationManager)_pIFactoryManager.GetConfigurationManager();
                    if (null == this._pConfigManager)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error(string.Format("{0}: failed to create _pConfigManager [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                        }
                    }
                    else if (false == forced_reinit && null != this._Logger)
                    {
                        this._Logger.Info(string.Format("{0}: _pConfigManager created [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                    }
                }

                if (this._pIRulesManager == null | force && this._pIFactoryManager != null)
                {
                    this._pIRulesManager = (IRulesManager)_pIFactoryManager.GetRulesManager();
                    if (null == this._pIRulesManager)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error(string.Format("{0}: failed to create _pIRulesManager [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                        }
                    }
                    else if (false == forced_reinit && null != this._Logger)
                    {
                        this._Logger.Info(string.Format("{0}: _pIRulesManager created [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                    }
                }

                if (this._pICategoriesManager == null | force && this._pIFactoryManager != null)
                {
                    this._pICategoriesManager = (ICategoriesManager)_pIFactoryManager.GetCategoriesManager();
                    if (null == this._pICategoriesManager)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error(string.Format("{0}: failed to create _pICategoriesManager [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                        }
                    }
                    else if (false == forced_reinit && null != this._Logger)
                    {
                        this._Logger.Info(string.Format("{0}: _pICategoriesManager created [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                    }
                }

                if (this._pINetworkManager == null | force && this._pIFactoryManager != null)
                {
                    this._pINetworkManager = (INetworkManager)_pIFactoryManager.GetNetworkManager();
                    if (null == this._pINetworkManager)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error(string.Format("{0}: failed to create _pINetworkManager [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                        }
                    }
                    else if (false == forced_reinit && null != this._Logger)
                    {
                        this._Logger.Info(string.Format("{0}: _pINetworkManager created [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                    }
                }

                if (this._pIMultiInterfaceManager == null | force && this._pIFactoryManager != null)
                {
                    this._pIMultiInterfaceManager = (IMultiInterfaceManager)_pIFactoryManager.GetMultiInterfaceManager();
                    if (null == this._pIMultiInterfaceManager)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error(string.Format("{0}: failed to create _pIMultiInterfaceManager [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                        }
                    }
                    else if (false == forced_reinit && null != this._Logger)
                    {
                        this._Logger.Info(string.Format("{0}: _pIMultiInterfaceManager created [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                    }
                }

                // BWCIsAvailable does not check the categories manager, so gateway discovery can
                // run even when that manager is null.
                if (this.BWCIsAvailable())
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Info(string.Format("{0}: BWC Initialized. [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                    }

                    // The gateway cache is rebuilt from scratch on every successful
                    // initialization, so entries from earlier discoveries do not survive a
                    // rebuild.
                    _dictSsid2Isp = new Dictionary<string, Isp>();
                    if (null == _dictSsid2Isp && null != this._Logger)
                    {
                        this._Logger.Info(string.Format("{0}: _dictSsid2Isp = new Dictionary<string, Isp>() returned null! [force={1}, forced_reinit={2}]", "InitializeBWC", force, forced_reinit));
                    }

                    // forced_reinit is passed on so that discovery logs stay quiet on forced
                    // rebuilds.
                    DiscoverGateways(forced_reinit);
                }
            }
            catch (Exception e)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error(string.Format("{0} - exception: {1} [force={2}, forced_reinit={3}]", "InitializeBWC", e.Message, force, forced_reinit));
                }
            }
        }

        /// <summary>
        /// Drops every manager reference and the gateway cache, under the same instance lock as
        /// InitializeBWC, so the next accessor that finds a null manager rebuilds the chain.
        /// Accessors call this from their catch blocks, which turns any BWC failure into a full
        /// rebuild on the next use. Nothing is disposed explicitly; the references are only
        /// cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ReleaseBWC()
        {
            try
            {
                if (null != _Logger)
                {
                    _Logger.Info(string.Format("ReleaseBWC"));
                }

                // The gateway cache is cleared first. DiscoverGateways and its final count log
                // need InitializeBWC to recreate it before they run again.
                _dictSsid2Isp = null;

                _pIMultiInterfaceManager = null;
                _pINetworkManager = null;
                _pICategoriesManager = null;
                _pIRulesManager = null;
                _pIFactoryManager = null;
                _pConfigManager = null;
                _pIBandwidthControlManager = null;
            }
            catch (Exception ex)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("ReleaseBWC - exception: " + ex.Message);
                }
            }
        }

        // debug function
        private string GetBWCReport()
        {
            // Builds a text table of the networks reported by the network manager, one line per
            // entry with id, name, gateway, connection flag and the two bandwidth values. Unlike
            // most accessors, it does not initialize BWC itself and it does not swallow errors.
            // Any failure, including a null network manager, becomes a PluginSettingException with
            // FailCode.Last. GetSettingValue reaches it under the name "ReportBWC".
            try
            {
                string[] strArrayGateway;
                string[] strArrayName;
                Int32[] iArrayId;
                Boolean[] sArrayIsConnected;
                string[] strArrayGatewayMac;
                string[] strArrayISP;
                Int64[] lArrayBandwidthUp;
                Int64[] lArrayBandwidthDown;
                Int64[] lArrayLeaseTime;

                this._pINetworkManager.GetNetworkInfoList(out strArrayGateway,
                                                            out strArrayName,
                                                            out iArrayId,
                                                            out sArrayIsConnected,
                                                            out strArrayGatewayMac,
                                                            out strArrayISP,
                                                            out lArrayBandwidthUp,
                                                            out lArrayBandwidthDown,
                                                            out lArrayLeaseTime);

                string str = "\nNetwork Info:\n";

                // The arrays are parallel and indexed by position. The loop bound comes from the
                // names array, so the other arrays must be at least as long.
                for (Int32 n = 0; n < strArrayName.Length; n++)
                {
                    str += string.Format("ID = {0}, Name = {1}, Gateway = {2}, connected = {3}, BW UP = {4}, BW DOWN = {5}\n", iArrayId[n], strArrayName[n], strArrayGateway[n], sArrayIsConnected[n], lArrayBandwidthUp[n], lArrayBandwidthDown[n]);
                }

                str += "\n";

                return str;
            }
            catch (Exception e)
            {
                string strError = "Network Service failed - " + e.Message;
                if (null != this._Logger)
                {
                    this._Logger.Error(strError);
                }

                throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.Last, strError);
            }
        }

        /// <summary>
        /// True only when the six managers used for service and network control are all present.
        /// The categories manager is not part of this check.
        /// </summary>
        private bool BWCIsAvailable()
        {
            return
                (null != _pIBandwidthControlManager &&
                null != _pConfigManager &&
                null != _pIFactoryManager &&
                null != _pIRulesManager &&
                null != _pINetworkManager &&
                null != _pIMultiInterfaceManager);
        }

        // Proper Getters & Setters 
        private bool ServiceAvailableValue
        {
            // Reports availability in three steps. First it rebuilds the BWC chain if any required
            // manager is missing. Then it requires the service object and a complete chain.
            // Finally it returns the service's IsRunning flag. An exception during the rebuild is
            // logged, and the checks below still decide the result.
            get
            {
                try
                {
                    if (!this.BWCIsAvailable())
                    {
                        // ReleaseBWC runs before InitializeBWC and makes every manager null, so
                        // the rebuild fetches all of them, not just the missing one.
                        this.ReleaseBWC();
                        this.InitializeBWC();
                    }
                }
                catch (Exception ex)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("ServiceAvailableValue - exception: " + ex.Message);
                    }
                }

                if (null == NetworkPlugin.Network._ExpressConnect) return false;
                if (false == this.BWCIsAvailable()) return false;

                // UpdateArt is refreshed with Art.Make(null) before IsRunning is read, the same
                // way other service reads and writes refresh it first.
                NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make(null);
                return NetworkPlugin.Network._ExpressConnect.IsRunning;
            }
        }
        //
        //
        //
        private ulong NumberWifiAdaptersValue
        {
            // Returns the adapter count from the service, or 0 when the service object is null or
            // the read throws, so a missing service looks the same as zero adapters.
            get
            {
                try
                {
                    if (null != NetworkPlugin.Network._ExpressConnect)
                    {
                        return NetworkPlugin.Network._ExpressConnect.NumberWifiAdapters;
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("NumberWifiAdaptersValue: Network._ExpressConnect is null");
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("NumberWifiAdaptersValue - exception: " + ex.Message);
                    }
                }

                return 0;
            }
        }
        // ------------------------------------------------------------
        // Network Status
        // ------------------------------------------------------------
        private void NetworkState_SetTrue_Helper()
        {
            // start everything
            StartupOurServices();

            // Applies the enabled configuration in a fixed order. Services and the BWC managers
            // come first, then BWC is switched on, then traffic optimization is set from its
            // cache. RTAudioDetect is forced off while DBWM is on and otherwise follows the
            // conference-bandwidth cache, so the two are not left on together. APS then follows
            // the auto-switch cache.
            _Logger.Info(string.Format("NetworkState_SetTrue_Helper: BWCEnableValue = true"));
            BWCEnableValue = true;

            _Logger.Info(string.Format("NetworkState_SetTrue_Helper: DBWMEnableValue = {0}", NetworkPlugin.Settings.Settings.CacheOfOptimizeTraffic.Value));
            DBWMEnableValue = (bool)NetworkPlugin.Settings.Settings.CacheOfOptimizeTraffic.Value;

            // This condition reads DBWM back from the service rather than the cache, so if the
            // write above did not take effect and the service reports false, the else branch uses
            // the conference cache.
            if (DBWMEnableValue == true)
            {
                _Logger.Info(string.Format("NetworkState_SetTrue_Helper: RTAudioDetectValue = false [due to DBWMEnableValue = true]"));
                RTAudioDetectValue = false;
            }
            else
            {
                _Logger.Info(string.Format("NetworkState_SetTrue_Helper: RTAudioDetectValue = {0}", NetworkPlugin.Settings.Settings.CacheOfConferenceBandwidthPerformance.Value));
                RTAudioDetectValue = (bool)NetworkPlugin.Settings.Settings.CacheOfConferenceBandwidthPerformance.Value;
            }

            _Logger.Info(string.Format("NetworkState_SetTrue_Helper: APSEnableValue = {0}", NetworkPlugin.Settings.Settings.CacheOfNetworkAutoSwitch.Value));
            // APSEnableValue is written directly here, so CacheOfNetworkAutoSwitch is not changed
            // by this line.
            APSEnableValue = (bool)NetworkPlugin.Settings.Settings.CacheOfNetworkAutoSwitch.Value;

            // HeadlessMode hack to make sure NetworkAutoSwitch is false 
            // there are issues where AutoSwitch takes a long time to complete and in the end it forces an interface switch anyway
            if (NetworkPlugin.Settings.ProxySettings.HeadlessMode == true)
            {
                if (null != this._Logger)
                {
                    this._Logger.Info(string.Format("{0}: HeadlessMode = {1}, forcing NetworkAutoSwitchValue = false", "NetworkState_SetTrue_Helper", NetworkPlugin.Settings.ProxySettings.HeadlessMode));
                }
                NetworkAutoSwitchValue = false;
            }
            else
            {
                if (null != this._Logger)
                {
                    // The value logged here comes from NetworkAutoSwitchValue's getter, which
                    // reads the APS state from the service.
                    this._Logger.Info(string.Format("{0}: HeadlessMode = {1}, leaving NetworkAutoSwitchValue = {2}", "NetworkState_SetTrue_Helper", NetworkPlugin.Settings.ProxySettings.HeadlessMode, NetworkAutoSwitchValue));
                }
            }
        }
        //
        //
        //
        private void NetworkState_SetFalse_Helper(bool clearP1s = false)
        {
            // Switches features off in the reverse order of the set-true helper: APS, DBWM and
            // RTAudioDetect first, then optionally the priority application rules, and BWC last.
            // No cached setting changes, so NetworkState_SetTrue_Helper can later reapply the
            // stored choices.
            this._Logger.Info("NetworkState_SetFalse_Helper: APSEnableValue = false");
            APSEnableValue = false;
            this._Logger.Info("NetworkState_SetFalse_Helper: DBWMEnableValue = false");
            DBWMEnableValue = false;
            this._Logger.Info("NetworkState_SetFalse_Helper: RTAudioDetectValue = false");
            RTAudioDetectValue = false;

            // Only DisableAndStopServices passes true. A normal switch-off through
            // NetworkStateValue keeps the priority application rules.
            if (clearP1s == true)
                this.ClearPriorityApplicationBWC();

            this._Logger.Info("NetworkState_SetFalse_Helper: BWCEnableValue = false");
            BWCEnableValue = false;

            // stop service
            this.StopOurServices(_SET_SERVICES_TO_MANUAL);
        }
        //
        //
        //
        private bool NetworkStateValue
        {
            // The getter reads only the cache, never the service.
            get
            {
                return (bool)NetworkPlugin.Settings.Settings.CacheOfNetworkState.Value;
            }
            set
            {
                // Acts only on a change: it first runs the helper that applies or removes the
                // configuration, then stores and persists the new value, so the helpers see the
                // old state in the cache while they run. Setting the current value again does
                // nothing, even if the service has drifted from it.
                if ((bool)NetworkPlugin.Settings.Settings.CacheOfNetworkState.Value != value)
                {
                    if (value)
                    {
                        this.NetworkState_SetTrue_Helper();
                    }
                    else
                    {
                        this.NetworkState_SetFalse_Helper();
                    }

                    // The cache is written only after the helper has returned.
                    NetworkPlugin.Settings.Settings.CacheOfNetworkState.Value = value;
                    NetworkPlugin.Settings.Persist.PullAndSaveSettings();
                }
            }
        }
        //
        //
        //
        private bool OptimizeTrafficValue
        {
            // The getter reads DBWM from the service, while the setter below compares against
            // CacheOfOptimizeTraffic, so the two can disagree if the service changed outside this
            // class.
            get
            {
                // use the real service value
                return this.DBWMEnableValue;
            }
            set
            {
                // Turning optimization on saves the current RTAudioDetect state into the
                // conference cache, then switches RTAudioDetect off. Turning it off restores
                // RTAudioDetect from that cache. Example: conference on, then optimize on leaves
                // the cache holding true with RTAudioDetect off; optimize off turns RTAudioDetect
                // back on.
                if ((bool)NetworkPlugin.Settings.Settings.CacheOfOptimizeTraffic.Value != value)
                {
                    if (value == true)
                    {
                        // Order matters in this branch: the conference cache is filled from the
                        // current RTAudioDetect before it is switched off, otherwise the saved
                        // choice would be overwritten with false.
                        this.DBWMEnableValue = true;

                        // UPDATE RTAudioDetectValue -> ConferenceBandwidthPerformanceValue
                        NetworkPlugin.Settings.Settings.CacheOfConferenceBandwidthPerformance.Value = this.RTAudioDetectValue;
                        this.RTAudioDetectValue = false;
                    }
                    else
                    {
                        // In this branch DBWM goes off first and RTAudioDetect is restored
                        // afterwards, so the two are never on at the same time during the switch.
                        this.DBWMEnableValue = false;

                        // UPDATE ConferenceBandwidthPerformanceValue -> RTAudioDetectValue
                        this.RTAudioDetectValue = (bool)NetworkPlugin.Settings.Settings.CacheOfConferenceBandwidthPerformance.Value;
                    }

                    // update the cache
                    NetworkPlugin.Settings.Settings.CacheOfOptimizeTraffic.Value = value;
                    NetworkPlugin.Settings.Persist.PullAndSaveSettings();
                }
            }
        }
        //
        //
        //
        private bool NetworkAutoSwitchValue
        {
            // The getter reports the service's APS state. The setter changes APS and the
            // auto-switch cache only when the requested value differs from the cache, then
            // persists it.
            get
            {
                // use the real service value
                return APSEnableValue;
            }
            set
            {
                if ((bool)NetworkPlugin.Settings.Settings.CacheOfNetworkAutoSwitch.Value != value)
                {
                    // APS is changed on the service before the cache. The cache update and
                    // persistence still run if the service write failed, because APSEnableValue
                    // only logs its errors.
                    this.APSEnableValue = value;

                    NetworkPlugin.Settings.Settings.CacheOfNetworkAutoSwitch.Value = value;
                    NetworkPlugin.Settings.Persist.PullAndSaveSettings();
                }
            }
        }
        //
        //
        //
        private bool ConferenceBandwidthPerformanceValue
        {
            get
            {
                // use the real service value
                return this.RTAudioDetectValue;
            }
            // Same pattern as NetworkAutoSwitchValue: compare with the cache, write RTAudioDetect
            // on the service, then update and persist the cache. SetSettingValue refuses this
            // while OptimizeTraffic is on, which keeps the interlock.
            set
            {
                if ((bool)NetworkPlugin.Settings.Settings.CacheOfConferenceBandwidthPerformance.Value != value)
                {
                    this.RTAudioDetectValue = value;

                    // update the cache
                    NetworkPlugin.Settings.Settings.CacheOfConferenceBandwidthPerformance.Value = value;
                    NetworkPlugin.Settings.Persist.PullAndSaveSettings();
                }
            }
        }
        //
        //
        //
        private bool APSEnableValue
        {
            // ServiceEnable is numeric on the service. Any non-zero value reads as true and 0 as
            // false, and the setter writes 1 or 0. A missing service object or a thrown exception
            // also reads as false, the same as disabled.
            get
            {
                bool bValue = false;
                try
                {
                    if (null != NetworkPlugin.Network._ExpressConnect)
                    {
                        return ((NetworkPlugin.Network._ExpressConnect.ServiceEnable == 0) ? false : true);
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("APSEnableValue: Network._ExpressConnect is null");
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("APSEnableValue - exception: " + ex.Message);
                    }
                }

                return bValue;
            }
            set
            {
                try
                {
                    // Like every other service write in this class, the value is preceded by
                    // assigning a fresh Art.Make() to UpdateArt.
                    if (null != NetworkPlugin.Network._ExpressConnect)
                    {
                        NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                        NetworkPlugin.Network._ExpressConnect.ServiceEnable = (ulong)((value == true) ? 1 : 0);
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("APSEnableValue: Network._ExpressConnect is null");
                        }
                    }
                }
                catch (Exception)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("APSEnableValue: ExpressConnect Service SET failed.");
                    }
                }
            }
        }
        //
        //
        //
        private bool BWCEnableValue
        {
            // Builds the BWC chain on demand when the config manager is missing, then reads
            // BandwidthControlEnabled. An exception releases all managers so the next access
            // rebuilds them. Null managers and failures both read as false.
            get
            {
                try
                {
                    if (this._pConfigManager == null)
                    {
                        // InitializeBWC without force keeps existing managers and fills only the
                        // missing ones.
                        this.InitializeBWC();
                    }

                    if (null != this._pConfigManager)
                    {
                        return this._pConfigManager.BandwidthControlEnabled;
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("BWCEnableValue:[get] _pConfigManager is null");
                        }
                    }
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("BWCEnableValue: ExpressConnect BWC Service GET failed. " + e.Message);
                    }

                    this.ReleaseBWC();
                }

                return false;
            }
            // The setter builds the chain on demand in the same way. If the config manager still
            // cannot be built, the value is dropped with an error log, and an exception releases
            // the chain.
            set
            {
                try
                {
                    if (this._pConfigManager == null)
                    {
                        this.InitializeBWC();
                    }

                    if (null != this._pConfigManager)
                    {
                        this._pConfigManager.BandwidthControlEnabled = value;
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error(string.Format("{0}:[set] _pConfigManager is null. [value = {1}]", "BWCEnableValue", value));
                        }
                    }
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("BWCEnableValue: ExpressConnect BWC Service SET failed. " + e.Message);
                    }

                    this.ReleaseBWC();
                }
            }
        }
        //
        //
        //
        private bool LBEnableValue
        {
            // Maps to MultiInterfaceEnabled on the multi-interface manager, with the same
            // on-demand build and release-on-failure behavior as BWCEnableValue. Reads false when
            // the manager is unavailable.
            get
            {
                try
                {
                    if (this._pIMultiInterfaceManager == null)
                    {
                        this.InitializeBWC();
                    }

                    if (null != this._pIMultiInterfaceManager)
                    {
                        return this._pIMultiInterfaceManager.MultiInterfaceEnabled;
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("LBEnableValue:[get] _pIMultiInterfaceManager is null");
                        }
                    }
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("LBEnableValue: ExpressConnect BWC Service GET failed. " + e.Message);
                    }

                    this.ReleaseBWC();
                }

                return false;
            }
            set
            {
                try
                {
                    if (this._pIMultiInterfaceManager == null)
                    {
                        this.InitializeBWC();
                    }

                    if (null != this._pIMultiInterfaceManager)
                    {
                        this._pIMultiInterfaceManager.MultiInterfaceEnabled = value;
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error(string.Format("{0}:[set] _pIMultiInterfaceManager is null. [value = {1}]", "LBEnableValue", value));
                        }
                    }
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("LBEnableValue: ExpressConnect BWC Service SET failed. " + e.Message);
                    }

                    this.ReleaseBWC();
                }
            }
        }
        //
        //
        //
        private bool RTAudioDetectValue
        {
            // Reads RTAudioMode from the service, or false when the service object is null or the
            // call throws. SetSettingValue rejects direct writes under this name, so changes
            // arrive through ConferenceBandwidthPerformanceValue, OptimizeTrafficValue and the
            // network state helpers.
            get
            {
                bool bValue = false;
                try
                {
                    if (null != NetworkPlugin.Network._ExpressConnect)
                    {
                        return NetworkPlugin.Network._ExpressConnect.RTAudioMode;
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("RTAudioDetectValue: Network._ExpressConnect is null");
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("RTAudioDetectValue - exception: " + ex.Message);
                    }
                }

                return bValue;
            }
            set
            {
                try
                {
                    if (null != NetworkPlugin.Network._ExpressConnect)
                    {
                        NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                        NetworkPlugin.Network._ExpressConnect.RTAudioMode = value;
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("RTAudioDetectValue: Network._ExpressConnect is null");
                        }
                    }
                }
                catch (Exception)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("RTAudioDetectValue: ExpressConnect Service SET failed.");
                    }
                }
            }
        }
        //
        //
        //
        private UInt32 RTAudioDetectBWSetValue
        {
            get
            {
                // UInt32.MaxValue is the failure result, distinct from a real limit of 0. The
                // service value is a UInt64, and in the default unchecked context the cast keeps
                // its low 32 bits, so 4294967296 would read as 0.
                UInt32 U32Value = UInt32.MaxValue;
                try
                {
                    if (null != NetworkPlugin.Network._ExpressConnect)
                    {
                        return (UInt32)NetworkPlugin.Network._ExpressConnect.RTAudioModeMbps;
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("RTAudioDetectBWSetValue: Network._ExpressConnect is null");
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("RTAudioDetectBWSetValue - exception: " + ex.Message);
                    }
                }

                return U32Value;
            }
            set
            {
                try
                {
                    if (null != NetworkPlugin.Network._ExpressConnect)
                    {
                        NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                        // The UInt32 argument widens to UInt64 without loss.
                        NetworkPlugin.Network._ExpressConnect.RTAudioModeMbps = (UInt64)value;
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("RTAudioDetectBWSetValue: Network._ExpressConnect is null");
                        }
                    }
                }
                catch (Exception)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("RTAudioDetectBWSetValue: ExpressConnect Service SET failed.");
                    }
                }
            }
        }
        //
        //
        //
        private bool DBWMEnableValue
        {
            // Reads and writes DBWMEnable on the service, returning false when the service object
            // is null or the call throws. The set-true helper and OptimizeTrafficValue decide
            // RTAudioDetect from what this getter returns.
            get
            {
                try
                {
                    if (null != NetworkPlugin.Network._ExpressConnect)
                    {
                        return NetworkPlugin.Network._ExpressConnect.DBWMEnable;
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("DBWMEnableValue: Network._ExpressConnect is null");
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("DBWMEnableValue - exception: " + ex.Message);
                    }
                }

                return false;
            }
            set
            {
                try
                {
                    if (null != NetworkPlugin.Network._ExpressConnect)
                    {
                        NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                        NetworkPlugin.Network._ExpressConnect.DBWMEnable = value;
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("DBWMEnableValue: Network._ExpressConnect is null");
                        }
                    }
                }
                catch (Exception)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("DBWMEnableValue: ExpressConnect Service SET failed.");
                    }
                }
            }
        }
        //
        //
        //
        private UInt32 DBWMProbeMonthBudgetMBValue
        {
            // Monthly budget in MB from the service, cast down to UInt32. Returns 0 when
            // unavailable, so a zero budget and a failed read look the same.
            get
            {
                try
                {
                    if (null != NetworkPlugin.Network._ExpressConnect)
                    {
                        return (UInt32)NetworkPlugin.Network._ExpressConnect.DBWMProbeMonthBudgetMB;
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("DBWMProbeMonthBudgetMBValue: Network._ExpressConnect is null");
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("DBWMProbeMonthBudgetMBValue - exception: " + ex.Message);
                    }
                }

                return 0;
            }
            set
            {
                try
                {
                    if (null != NetworkPlugin.Network._ExpressConnect)
                    {
                        NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                        // The UInt32 budget widens to UInt64 without loss.
                        NetworkPlugin.Network._ExpressConnect.DBWMProbeMonthBudgetMB = (UInt64)value;
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("DBWMProbeMonthBudgetMBValue: Network._ExpressConnect is null");
                        }
                    }
                }
                catch (Exception)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("DBWMProbeMonthBudgetMBValue: ExpressConnect Service SET failed.");
                    }
                }
            }
        }
        //
        //
        //
        private T GetECSvc_simpletype<T>(string ValueName)
        {
            // Reads a public instance property of IExpressConnect by name through reflection and
            // converts it to T with Convert.ChangeType, so ValueName must match the property name
            // exactly. On a null service object, a missing property or a failed conversion, it
            // returns Convert.ChangeType(0, T): false for bool, 0 for numbers and the string "0"
            // for string.
            try
            {
                if (null != NetworkPlugin.Network._ExpressConnect)
                {
                    // The property is looked up on the interface type rather than on the object's
                    // runtime type, so only members declared on IExpressConnect can be reached.
                    return (T)Convert.ChangeType(
                                typeof(ExpressConnectApi.IExpressConnect)
                                    .InvokeMember(
                                        ValueName,
                                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
                                        null,
                                        NetworkPlugin.Network._ExpressConnect,
                                        null
                                    ),
                                typeof(T)
                                );
                }
                else
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("GetECSvc_simpletype: Network._ExpressConnect is null");
                    }
                }
            }
            catch (Exception ex)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("GetECSvc_simpletype - exception: " + ex.Message + " [ValueName = " + ValueName + "]");
                }
            }

            // Example: GetECSvc_simpletype<string>("ProfiledNetworksJson") with no service object
            // returns "0", not null or an empty string.
            return (T)Convert.ChangeType(0, typeof(T));
        }
        //
        //
        //
        private void SetECSvc_simpletype<T>(string ValueName, T simple)
        {
            // Writes a property on IExpressConnect by name through reflection, but only when the
            // service reports IsRunning; otherwise the write is skipped with an error log.
            // UpdateArt is refreshed once before IsRunning is read and again just before the
            // write.
            try
            {
                if (null != NetworkPlugin.Network._ExpressConnect)
                {
                    NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                    // When IsRunning is false, the requested value is dropped, not queued for
                    // later.
                    if (NetworkPlugin.Network._ExpressConnect.IsRunning)
                    {
                        NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                        // InvokeMember with SetProperty passes simple as the single argument to
                        // the property's setter.
                        typeof(ExpressConnectApi.IExpressConnect)
                            .InvokeMember(
                                ValueName,
                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty,
                                null,
                                NetworkPlugin.Network._ExpressConnect,
                                new object[] { simple }
                            );
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("SetECSvc_simpletype: Abort due to ExpressConnect Service not running");
                        }
                    }
                }
                else
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("SetECSvc_simpletype: Network._ExpressConnect is null");
                    }
                }
            }
            catch (Exception ex)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("SetECSvc_simpletype - exception: " + ex.Message + " [ValueName = " + ValueName + "]");
                }
            }
        }
        //
        //
        //
        internal string SystemGuidValue
        {
            // Returns the machine GUID string held by the Network class, not the one that
            // GetMachineGuid reads from the analytics accessor.
            get
            {
                return NetworkPlugin.Network._MachineGUID;
            }
        }
        //
        //
        //
        private string ProfiledNetworksJsonValue
        {
            get
            {
                // Raw JSON of profiled network names as the service reports it. SSIDPreferredList
                // validation and the in-range helpers deserialize this same property.
                return GetECSvc_simpletype<string>("ProfiledNetworksJson");
            }
        }
        //
        //
        //
        private string SSIDPreferredListValue
        {
            // Reads the allow list filtered to names that are still profiled, as a JSON array of
            // names. The count out value is discarded.
            get
            {
                Int32 count = 0;
                return this.GetAllowListJsonAsSimple(ref count, true);
            }
            set
            {
                // Every name in the new JSON array must be one of the service's profiled networks.
                // A single unknown name rejects the whole value with
                // FailCode.NetworkSSIDInRangeListError before anything is written. An empty array
                // passes and then clears the allow list through AllowlistValue.
                if (false == this.ValidateSetProfiledNetworksJson(value))
                {
                    string strMesg = "Cannot Set " + value + " into SSIDPreferredList (all names in json array must be valid profiled AP names)";
                    if (null != this._Logger)
                    {
                        this._Logger.Error(strMesg);
                    }
                    throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDInRangeListError, strMesg);
                }

                // Only after validation passes is the value handed to AllowlistValue, which
                // converts the names to [name, "any"] pairs and writes them to adapter 0.
                this.AllowlistValue = value;
            }
        }
        //
        //
        //
        private bool FoundNetworkInList(List<string> networks, string networkname)
        {
            // Linear, case-sensitive ordinal search using string ==; a null list throws when the
            // foreach starts.
            foreach (string name in networks)
            {
                if (networkname == name)
                {
                    return true;
                }
            }
            return false;
        }
        //
        //
        //
        private bool IsInListOfString(List<string> list, string targetname)
        {
            // The same ordinal linear search as FoundNetworkInList, with the parameters in the
            // opposite order.
            foreach (string name in list)
            {
                if (name == targetname)
                {
                    return true;
                }
            }
            return false;
        }
        //
        //
        //
        private bool ValidateSetProfiledNetworksJson(string newjsonarraystring)
        {
            // Returns true when every name in the new JSON array appears in the current
            // profiled-network list, so an empty array is valid and duplicates are allowed. If
            // either JSON text fails to deserialize, the exception is logged and the result is
            // false.
            try
            {
                // The profiled list is read fresh from the service on each validation.
                List<string> oldnamearray = Torritix.Obviria.FrameworkCore.Serialization.Json.Deserialize<List<string>>(GetECSvc_simpletype<string>("ProfiledNetworksJson"));
                List<string> newnamearray = Torritix.Obviria.FrameworkCore.Serialization.Json.Deserialize<List<string>>(newjsonarraystring);

                foreach (string name in newnamearray)
                {
                    if (false == IsInListOfString(oldnamearray, name))
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("ValidateSetProfiledNetworksJson - exception: " + ex.Message);
                }
            }

            return false;
        }
        //
        //
        //
        internal string[] GetNetworkSSIDWithinRangeList()
        {
            // Returns the profiled names that are currently in range, in the order the service
            // lists them as in range. It reads the profiled names and adapter 0's in-range names,
            // sorts the profiled list by each name's position in the in-range list, then copies
            // the names found in range. Any failure returns an empty array.
            string[] strArray = new string[0];

            try
            {
                List<string> ProfiledNetworksNamesList = Torritix.Obviria.FrameworkCore.Serialization.Json.Deserialize<List<string>>(GetECSvc_simpletype<string>("ProfiledNetworksJson"));
                // Adapter 0 is indexed directly; when it is absent this throws, and the catch
                // below returns the empty array.
                string ProfiledNetworksInRangeNamesJsonString = NetworkPlugin.Network._ExpressConnect.APS[0].ProfiledNetworksInRangeJson;
                List<string> ProfiledNetworksInRangeList = Torritix.Obviria.FrameworkCore.Serialization.Json.Deserialize<List<string>>(ProfiledNetworksInRangeNamesJsonString);

                // Names that are not in range get index -1 and sort to the front, and the in-range
                // names follow in in-range order. List.Sort is not stable, so ties among the -1
                // names may be reordered. Example: profiled [A,B,C] with in-range [C,A] gives A→1,
                // B→-1, C→0, sorted [B,C,A], result [C,A].
                ProfiledNetworksNamesList.Sort((a, b) =>
                {
                    return ProfiledNetworksInRangeList.IndexOf(a).CompareTo(ProfiledNetworksInRangeList.IndexOf(b));
                });

                // Two passes: the first sizes the array, the second fills it. Both use the same
                // test, so the counts match.
                int count = 0;
                foreach (string name in ProfiledNetworksNamesList)
                {
                    if (FoundNetworkInList(ProfiledNetworksInRangeList, name))
                    {
                        count++;
                    }
                }
                // With nothing in range, the initial zero-length array is returned, never null.
                if (count > 0)
                {
                    strArray = new string[count];
                    int n = 0;
                    foreach (string name in ProfiledNetworksNamesList)
                    {
                        if (FoundNetworkInList(ProfiledNetworksInRangeList, name))
                        {
                            strArray[n++] = name;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("GetNetworkSSIDWithinRangeList - exception: " + ex.Message);
                }
            }

            return strArray;
        }
        //
        //
        //
        private string ProfiledNetworksJson_InRangeValue
        {
            get
            {
                // Builds the same ordered in-range list as GetNetworkSSIDWithinRangeList, but as
                // JSON text with each name wrapped in double quotes. The opening bracket is
                // written before the try and the closing one after it, so a failure before the
                // loop still returns [].
                string str = "[";

                try
                {
                    List<string> ProfiledNetworksNamesList = Torritix.Obviria.FrameworkCore.Serialization.Json.Deserialize<List<string>>(GetECSvc_simpletype<string>("ProfiledNetworksJson"));
                    string ProfiledNetworksInRangeNamesJsonString = NetworkPlugin.Network._ExpressConnect.APS[0].ProfiledNetworksInRangeJson;
                    List<string> ProfiledNetworksInRangeList = Torritix.Obviria.FrameworkCore.Serialization.Json.Deserialize<List<string>>(ProfiledNetworksInRangeNamesJsonString);

                    // Same ordering as GetNetworkSSIDWithinRangeList: out-of-range names move to
                    // the front and the loop below skips them.
                    ProfiledNetworksNamesList.Sort((a, b) =>
                    {
                        return ProfiledNetworksInRangeList.IndexOf(a).CompareTo(ProfiledNetworksInRangeList.IndexOf(b));
                    });

                    // ECNS confirmed not providing a sorted "in range" list, we need ward off mess 
                    // one solution is storing and incrementing totalsSamples in respect to apscore.
                    bool addcomma = false;
                    // addcomma puts a comma before every name except the first, so the output is
                    // ["C","A"] with no trailing comma.
                    foreach (string name in ProfiledNetworksNamesList)
                    {
                        if (FoundNetworkInList(ProfiledNetworksInRangeList, name))
                        {
                            if (addcomma == true)
                            {
                                str += ",";
                            }
                            str += "\"" + name + "\"";
                            addcomma = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("ProfiledNetworksJson_InRangeValue - exception: " + ex.Message);
                    }
                }

                str += "]";

                return str;
            }
        }
        //
        //
        //
        internal string[] GetNetworkSSIDOutOfRangeList()
        {
            // Returns the profiled names that are not in adapter 0's in-range list, sorted with
            // the default string comparer rather than by range order. Uses the same two-pass
            // sizing as the in-range method, and failures return an empty array.
            string[] strArray = new string[0];

            try
            {
                List<string> ProfiledNetworksNamesList = Torritix.Obviria.FrameworkCore.Serialization.Json.Deserialize<List<string>>(GetECSvc_simpletype<string>("ProfiledNetworksJson"));
                // List<string>.Sort() with no comparer uses the current culture's string
                // comparison, so the order can depend on culture settings.
                ProfiledNetworksNamesList.Sort();
                string ProfiledNetworksInRangeNamesJsonString = NetworkPlugin.Network._ExpressConnect.APS[0].ProfiledNetworksInRangeJson;
                List<string> ProfiledNetworksInRangeList = Torritix.Obviria.FrameworkCore.Serialization.Json.Deserialize<List<string>>(ProfiledNetworksInRangeNamesJsonString);

                int count = 0;
                foreach (string name in ProfiledNetworksNamesList)
                {
                    if (!FoundNetworkInList(ProfiledNetworksInRangeList, name))
                    {
                        count++;
                    }
                }
                if (count > 0)
                {
                    strArray = new string[count];
                    int n = 0;
                    foreach (string name in ProfiledNetworksNamesList)
                    {
                        if (!FoundNetworkInList(ProfiledNetworksInRangeList, name))
                        {
                            strArray[n++] = name;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("GetNetworkSSIDOutOfRangeList - exception: " + ex.Message);
                }
            }

            return strArray;
        }
        //
        //
        //
        private string ProfiledNetworksJson_OutOfRangeValue
        {
            // JSON text form of GetNetworkSSIDOutOfRangeList, in the same sorted order. The
            // brackets are added outside the try, so a failure returns [].
            get
            {
                string str = "[";

                try
                {
                    List<string> ProfiledNetworksNamesList = Torritix.Obviria.FrameworkCore.Serialization.Json.Deserialize<List<string>>(GetECSvc_simpletype<string>("ProfiledNetworksJson"));
                    ProfiledNetworksNamesList.Sort();
                    string ProfiledNetworksInRangeNamesJsonString = NetworkPlugin.Network._ExpressConnect.APS[0].ProfiledNetworksInRangeJson;
                    List<string> ProfiledNetworksInRangeList = Torritix.Obviria.FrameworkCore.Serialization.Json.Deserialize<List<string>>(ProfiledNetworksInRangeNamesJsonString);

                    bool addcomma = false;
                    foreach (string name in ProfiledNetworksNamesList)
                    {
                        if (!FoundNetworkInList(ProfiledNetworksInRangeList, name))
                        {
                            if (addcomma == true)
                            {
                                str += ",";
                            }
                            str += "\"" + name + "\"";
                            addcomma = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("ProfiledNetworksJson_InRangeValue - exception: " + ex.Message);
                    }
                }

                str += "]";

                return str;
            }
        }
        //
        //
        //
        private T GetECSvcAPS_simpletype<T>(UInt64 index, string ValueName)
        {
            // Reflection read of a property on one adapter's IAPS object. The index must be below
            // NumberWifiAdapters and APS[index] must be non-null; otherwise the method logs and
            // returns Convert.ChangeType(0, T), which gives "0" for strings, 0 for numbers and
            // false for bool. Every caller in this class passes index 0.
            try
            {
                if (null != NetworkPlugin.Network._ExpressConnect)
                {
                    // Checking NumberWifiAdapters first means the APS indexer is never reached
                    // with an index the service does not have.
                    if (index < NetworkPlugin.Network._ExpressConnect.NumberWifiAdapters)
                    {
                        // A null adapter object is logged with its index and treated like a
                        // missing adapter.
                        if (null != NetworkPlugin.Network._ExpressConnect.APS[index])
                        {
                            return (T)Convert.ChangeType(
                                        typeof(ExpressConnectApi.IAPS)
                                            .InvokeMember(
                                                ValueName,
                                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
                                                null,
                                                NetworkPlugin.Network._ExpressConnect.APS[index],
                                                null
                                                ),
                                            typeof(T));
                        }
                        else
                        {
                            if (null != this._Logger)
                            {
                                this._Logger.Error(string.Format("{0}: Network._ExpressConnect.APS[{1}] is null", "GetECSvcAPS_simpletype", index));
                            }
                        }
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error(string.Format("{0}: index {1} >= NumberWifiAdapters {2}", "GetECSvcAPS_simpletype", index, NetworkPlugin.Network._ExpressConnect.NumberWifiAdapters));
                        }
                    }
                }
                else
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("GetECSvcAPS_simpletype: Network._ExpressConnect is null");
                    }
                }
            }
            catch (Exception ex)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error(string.Format("{0} - exception: {1} [index = {2}, ValueName = {3}]", "GetECSvcAPS_simpletype", ex.Message, index, ValueName));
                }
            }

            return (T)Convert.ChangeType(0, typeof(T));
        }
        //
        //
        //
        private void SetECSvcAPS_simpletype<T>(UInt64 index, string ValueName, T simple)
        {
            // Write counterpart of GetECSvcAPS_simpletype, with the same index and null checks.
            // UpdateArt is refreshed before IsRunning is checked and again before the reflection
            // write, and the write is skipped while the service is not running.
            try
            {
                if (null != NetworkPlugin.Network._ExpressConnect)
                {
                    if (index < NetworkPlugin.Network._ExpressConnect.NumberWifiAdapters)
                    {
                        if (null != NetworkPlugin.Network._ExpressConnect.APS[index])
                        {
                            NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                            if (NetworkPlugin.Network._ExpressConnect.IsRunning)
                            {
                                NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                                typeof(ExpressConnectApi.IAPS)
                                    .InvokeMember(
                                        ValueName,
                                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty,
                                        null,
                                        NetworkPlugin.Network._ExpressConnect.APS[index],
                                        new object[] { simple }
                                        );
                            }
                            else
                            {
                                if (null != this._Logger)
                                {
                                    this._Logger.Error("SetECSvc_simpletype: Abort due to ExpressConnect Service not running");
                                }
                            }
                        }
                        else
                        {
                            if (null != this._Logger)
                            {
                                this._Logger.Error(string.Format("{0}: Network._ExpressConnect.APS[{1}] is null", "SetECSvcAPS_simpletype", index));
                            }
                        }
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error(string.Format("{0}: index {1} >= NumberWifiAdapters {2}", "SetECSvcAPS_simpletype", index, NetworkPlugin.Network._ExpressConnect.NumberWifiAdapters));
                        }
                    }
                }
                else
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("SetECSvcAPS_simpletype: Network._ExpressConnect is null");
                    }
                }
            }
            catch (Exception ex)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error(string.Format("{0} - exception: {1} [index = {2}, ValueName = {3}]", "SetECSvcAPS_simpletype", ex.Message, index, ValueName));
                }
            }
        }
        //
        //
        //
        private string AdapterNameValue
        {
            get
            {
                // Reads adapter 0 only. With no adapter the result is "0", not an empty string.
                return GetECSvcAPS_simpletype<string>(0, "AdapterName");
            }
        }
        //
        //
        //
        private string AdapterDescriptionValue
        {
            get
            {
                return GetECSvcAPS_simpletype<string>(0, "AdapterDescription");
            }
        }
        //
        //
        //
        private string AdapterMacValue
        {
            get
            {
                return GetECSvcAPS_simpletype<string>(0, "AdapterMac");
            }
        }
        //
        //
        //
        private string CurrentConnctionStatusValue
        {
            get
            {
                // The reflected property is CurrentConnectStatus, which differs from this
                // property's name; the string must match IAPS exactly.
                return GetECSvcAPS_simpletype<string>(0, "CurrentConnectStatus");
            }
        }
        //
        //
        //
        private string CurrentNetworkValue
        {
            get
            {
                return GetECSvcAPS_simpletype<string>(0, "CurrentNetwork");
            }
        }
        //
        //
        //
        private string CurrentNetworkSsidValue
        {
            get
            {
                // HaveUpgradeAP reads this through GetSettingValue and treats an empty result as
                // no connection. An unavailable adapter gives "0" here, which is not empty.
                return GetECSvcAPS_simpletype<string>(0, "CurrentNetworkSsid");
            }
        }
        //
        //
        //
        private string CurrentNetworkBssidValue
        {
            get
            {
                return GetECSvcAPS_simpletype<string>(0, "CurrentNetworkBssid");
            }
        }
        //
        //
        //
        private string HardwareUpgradeListValue
        {
            get
            {
                // Joins the Description of every saved hardware-upgrade event, each followed by
                // Environment.NewLine. A non-empty result therefore ends with a newline, and no
                // events gives an empty string.
                string names = "";

                foreach (SavedExpressConnectEvent eventdata in NetworkPlugin.Network._Saved_EC_Hardware_Upgrade)
                {
                    names += eventdata.Description + Environment.NewLine;
                }
                return names;
            }
        }
        //
        //
        //
        private string SuggestedNetworkSsidValue
        {
            get
            {
                // The reflected names end in upper-case SSID and BSSID, unlike the property names
                // in this class.
                return GetECSvcAPS_simpletype<string>(0, "SuggestedNetworkSSID");
            }
        }
        //
        //
        //
        private string SuggestedNetworkBssidValue
        {
            get
            {
                return GetECSvcAPS_simpletype<string>(0, "SuggestedNetworkBSSID");
            }
        }
        //
        //
        //
        private UInt64 ConnectedLinkRateTXValue
        {
            get
            {
                // Raw link rate of adapter 0. DoDiag1 divides the same property by 1000.0 for its
                // result.
                return GetECSvcAPS_simpletype<UInt64>(0, "ConnectedLinkRateTX");
            }
        }
        //
        //
        //
        private UInt64 ConnectedLinkRateRXValue
        {
            get
            {
                return GetECSvcAPS_simpletype<UInt64>(0, "ConnectedLinkRateRX");
            }
        }
        //
        //
        //
        private UInt64 ScoreDifferentialThresholdValue
        {
            get
            {
                // Settable through SetSettingValue only while the network state is on. Reads 0
                // when the adapter or the service is unavailable.
                return GetECSvcAPS_simpletype<UInt64>(0, "ScoreThreshold");
            }
            set
            {
                SetECSvcAPS_simpletype<UInt64>(0, "ScoreThreshold", value);
            }
        }
        //
        //
        //
        private bool LatchToPrivateValue
        {
            get
            {
                // Reads false when adapter 0 is unavailable, which looks the same as the feature
                // being off.
                return GetECSvcAPS_simpletype<bool>(0, "LatchToPrivateEnabled");
            }
            set
            {
                SetECSvcAPS_simpletype<bool>(0, "LatchToPrivateEnabled", value);
            }
        }
        //
        //
        //
        private UInt64 ScanIntervalValue
        {
            get
            {
                // Same adapter-0 read and write path. When the service is not running, the setter
                // drops the value with only a log line.
                return GetECSvcAPS_simpletype<UInt64>(0, "ScanInterval");
            }
            set
            {
                SetECSvcAPS_simpletype<UInt64>(0, "ScanInterval", value);
            }
        }
        //
        //
        //
        private Int32 ScoreDiffPercentageValue
        {
            get
            {
                // Service-wide rather than per adapter. The setter casts Int32 to UInt64 without a
                // range check, so in the default unchecked context -1 becomes
                // 18446744073709551615. The getter's cast back to Int32 keeps the low 32 bits and
                // returns -1 again.
                return (Int32)GetECSvc_simpletype<UInt64>("ScoreDiffPercentage");
            }
            set
            {
                SetECSvc_simpletype<UInt64>("ScoreDiffPercentage", (UInt64)value);
            }
        }
        //
        //
        //
        private string CandidatesListJsonValue
        {
            get
            {
                // Passes the adapter's candidate JSON through only when it fits within
                // MAX_DO_STRING_LENGTH characters. A longer string is replaced with a small JSON
                // error object that carries the real length; for example, a 9000-character list
                // gives {"error":"result string length 9000 is too big"}.
                string strValue = GetECSvcAPS_simpletype<string>(0, "CandidatesListJson");

                if (strValue.Length <= this.MAX_DO_STRING_LENGTH)
                {
                    return strValue;
                }

                return "{\"error\":\"" +
                        "result string length " + strValue.Length.ToString() + " is too big" +
                        "\"}";
            }
        }
        //
        //
        //
        private string NonCandidatesListJsonValue
        {
            get
            {
                // Applies the same length cap as CandidatesListJsonValue to the
                // NoProfileCandidatesListJson property.
                string strValue = GetECSvcAPS_simpletype<string>(0, "NoProfileCandidatesListJson");

                if (strValue.Length <= this.MAX_DO_STRING_LENGTH)
                {
                    return strValue;
                }

                return "{\"error\":\"" +
                        "result string length " + strValue.Length.ToString() + " is too big" +
                        "\"}";
            }
        }
        //
        //
        //
        private string DenylistValue
        {
            get
            {
                // The getter uses the checked reflection path. The setter below writes APS[0]
                // directly, so a missing service or adapter shows up as an exception that is only
                // logged.
                return GetECSvcAPS_simpletype<string>(0, "DenylistJson");
            }
            set
            {
                try
                {
                    // The whole JSON text goes to APS[0].DenylistJson without being parsed here.
                    NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                    NetworkPlugin.Network._ExpressConnect.APS[0].DenylistJson = value;
                }
                catch (Exception)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("DenylistValue: ExpressConnect Service SET failed.");
                    }
                }
            }
        }
        //
        //
        //
        private string[][] DeserializeJson_arrayofarrayofstring(string listjsonstr)
        {
            // Parses JSON such as [["home","any"]] into string[][] with
            // DataContractJsonSerializer, from UTF-16 bytes (Encoding.Unicode). On failure it logs
            // and returns null, and the allow-list readers then throw on Length and fall back to
            // their empty results.
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(string[][]));
                MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(listjsonstr));

                return (string[][])serializer.ReadObject(ms);
            }
            catch (Exception e)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("DeserializeJson_arrayofarrayofstring: EXCEPTION - " + e.Message);
                }
            }

            return null;
        }
        //
        //
        //
        private string[] DeserializeJson_arrayofstring(string listjsonstr)
        {
            // Parses a flat JSON string array the same way but rethrows after logging, so
            // AllowlistValue's catch sees the failure and nothing is written.
            try
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(string[]));
                MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(listjsonstr));

                return (string[])serializer.ReadObject(ms);
            }
            catch (Exception e)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("DeserializeJson_arrayofstring: EXCEPTION - " + e.Message);
                }
                throw;
            }
        }
        //
        //
        //
        internal string[] GetNetworkSSIDPreferredList()
        {
            // Array form of SSIDPreferredListValue: allow-list names filtered to profiled
            // networks, or an empty array on any failure.
            try
            {
                Int32 count = 0;
                return this.GetAllowListJsonAsSimpleArray(ref count, true);
            }
            catch (Exception e)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("GetNetworkSSIDPreferredList:[get] EXCEPTION - " + e.Message);
                }
            }

            return new string[0];
        }
        //
        //
        //
        internal string[] GetAllowListJsonAsSimpleArray(ref Int32 count, bool FilterAgainstProfiled)
        {
            // Reads adapter 0's allow list as pairs and returns the first element of each pair,
            // optionally dropping names that are no longer profiled. count reports the number of
            // allow-list entries before filtering, while the returned array is shrunk to the kept
            // names; for example, three entries with one unprofiled give count 3 and a two-element
            // array. If reading or parsing fails, count stays 0 and an empty array is returned.
            string[] strArray = new string[0];
            count = 0;

            try
            {
                List<string> ProfiledNetworksNamesList = Torritix.Obviria.FrameworkCore.Serialization.Json.Deserialize<List<string>>(GetECSvc_simpletype<string>("ProfiledNetworksJson"));
                // AllowlistJson is read as an array of arrays whose first element is the network
                // name.
                string[][] strArrayListArray = this.DeserializeJson_arrayofarrayofstring(GetECSvcAPS_simpletype<string>(0, "AllowlistJson"));

                count = strArrayListArray.Length;

                if (count > 0)
                {
                    strArray = new string[count];
                    int n = 0;

                    foreach (string[] strArrayList in strArrayListArray)
                    {
                        // With FilterAgainstProfiled false, every entry is kept; the profiled list
                        // is still read and deserialized above either way.
                        if (false == FilterAgainstProfiled || FoundNetworkInList(ProfiledNetworksNamesList, strArrayList[0]))
                        {
                            strArray[n++] = strArrayList[0];
                        }
                    }

                    // Array.Resize trims the unused tail left by filtered-out entries.
                    Array.Resize(ref strArray, n);
                    return strArray;
                }
            }
            catch (Exception e)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("GetAllowListJsonAsSimpleArray:[get] EXCEPTION - " + e.Message);
                }
            }

            return strArray;
        }
        //
        //
        //
        private string GetAllowListJsonAsSimple(ref Int32 count, bool FilterAgainstProfiled)
        {
            // JSON text form of the same list: a stored [["home","any"],["work","any"]] becomes
            // ["home","work"]. The brackets sit outside the try, so a failure returns [] or the
            // names built so far.
            count = 0;
            string str = "[";

            try
            {
                List<string> ProfiledNetworksNamesList = Torritix.Obviria.FrameworkCore.Serialization.Json.Deserialize<List<string>>(GetECSvc_simpletype<string>("ProfiledNetworksJson"));
                string[][] strArrayListArray = this.DeserializeJson_arrayofarrayofstring(GetECSvcAPS_simpletype<string>(0, "AllowlistJson"));

                count = strArrayListArray.Length;

                bool addcomma = false;
                foreach (string[] strArrayList in strArrayListArray)
                {
                    if (false == FilterAgainstProfiled || FoundNetworkInList(ProfiledNetworksNamesList, strArrayList[0]))
                    {
                        if (addcomma == true)
                        {
                            str += ",";
                        }

                        str += "\"" + strArrayList[0] + "\"";
                        addcomma = true;
                    }
                }
            }
            catch (Exception e)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("GetAllowListJsonAsSimple:[get] EXCEPTION - " + e.Message);
                }
            }

            str += "]";

            return str;
        }
        //
        //
        //
        internal bool SetNetworkSSIDPreferredList(string[] preferredSSIDList)
        {
            // Writes adapter 0's allow list from plain names, pairing each with "any", so
            // ["home","work"] becomes [["home","any"],["work","any"]]. An empty array writes [] to
            // clear the list. Unlike the SSIDPreferredList setting, the names are not checked
            // against profiled networks. Each change is also written to the telemetry log. Any
            // failure, including a null array, returns false.
            try
            {
                if (preferredSSIDList.Length == 0)
                {
                    NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                    NetworkPlugin.Network._ExpressConnect.APS[0].AllowlistJson = "[]";

                    if (null != this._Logger)
                    {
                        this._Logger.Info("SetNetworkSSIDPreferredList: AllowlistJson cleared");
                    }

                    // The telemetry log write runs only after the service write succeeded, because
                    // an exception above skips it.
                    NetworkPlugin.Network.WriteTelemetryLog("AllowlistJson cleared", true, true);
                    return true;
                }
                else
                {
                    string str = "[";
                    bool addcomma = false;
                    foreach (string name in preferredSSIDList)
                    {
                        if (addcomma == true)
                        {
                            str += ",";
                        }

                        str += "[\"" + name + "\",\"any\"]";
                        addcomma = true;
                    }
                    str += "]";

                    NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                    NetworkPlugin.Network._ExpressConnect.APS[0].AllowlistJson = str;

                    if (null != this._Logger)
                    {
                        this._Logger.Info("SetNetworkSSIDPreferredList: AllowlistJson Set using input: " + str);
                    }

                    NetworkPlugin.Network.WriteTelemetryLog("AllowlistJson Set using " + str, true, true);

                    return true;
                }
            }
            catch (Exception e)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("SetNetworkSSIDPreferredList:[set] EXCEPTION - " + e.Message);
                }
            }

            return false;
        }
        //
        //
        //
        private string AllowlistValue
        {
            // The getter returns the allow list filtered to profiled networks, as JSON text.
            get
            {
                Int32 count = 0;
                return this.GetAllowListJsonAsSimple(ref count, true);
            }
            set
            {
                // The clear forms are exactly an empty string, [] and [ ]; other spellings go
                // through the parser. A null value from SetSettingValue arrives as an empty
                // string, because Convert.ToString(null) returns string.Empty, so it clears the
                // list as well. Any other input must be a flat JSON array of names, each stored as
                // a [name, "any"] pair; a parse error is rethrown by DeserializeJson_arrayofstring
                // and logged here with nothing written.
                try
                {
                    // special clear command
                    if (value.Length <= 0 || value == "" || value == "[]" || value == "[ ]")
                    {
                        NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                        NetworkPlugin.Network._ExpressConnect.APS[0].AllowlistJson = "[]";

                        if (null != this._Logger)
                        {
                            this._Logger.Info("AllowlistJson cleared");
                        }

                        NetworkPlugin.Network.WriteTelemetryLog("AllowlistJson cleared", true, true);
                        return;
                    }

                    string str = "[";
                    string[] strArrayList = this.DeserializeJson_arrayofstring(value);

                    bool addcomma = false;
                    foreach (string name in strArrayList)
                    {
                        if (addcomma == true)
                        {
                            str += ",";
                        }

                        str += "[\"" + name + "\",\"any\"]";
                        addcomma = true;
                    }
                    str += "]";

                    NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                    NetworkPlugin.Network._ExpressConnect.APS[0].AllowlistJson = str;

                    if (null != this._Logger)
                    {
                        this._Logger.Info("AllowlistJson Set to " + value);
                    }

                    // The log records the input array as given, not the pair form written to the
                    // service.
                    NetworkPlugin.Network.WriteTelemetryLog("AllowlistJson Set to " + value, true, true);
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("AllowlistValue:[set] EXCEPTION - " + e.Message);
                    }
                }
            }
        }
        // Keep in sync with similar code in workflow/ConnectionMgmt.cs
        private void DiscoverGateways(bool forced_reinit)
        {
            // Fills _dictSsid2Isp with one Isp per network reported by the network manager, keyed
            // by network name, so a later entry with the same name replaces an earlier one. The
            // manager returns parallel arrays that are read by index up to the length of the names
            // array. The dictionary must already exist; InitializeBWC creates it just before
            // calling. Each iteration has its own catch, so a bad entry is logged and skipped
            // without ending the scan, and the outer catch covers the manager call itself.
            try
            {
                if (false == forced_reinit && null != this._Logger)
                {
                    this._Logger.Warn(string.Format("DiscoverGateways: --------------- BEGIN ------------------"));
                }

                string[] strArrayGateway;
                string[] strArrayName;
                Int32[] iArrayId;
                Boolean[] sArrayIsConnected;
                string[] strArrayGatewayMac;
                string[] strArrayISP;
                Int64[] lArrayBandwidthUp;
                Int64[] lArrayBandwidthDown;
                Int64[] lArrayLeaseTime;

                this._pINetworkManager.GetNetworkInfoList(out strArrayGateway,
                                                            out strArrayName,
                                                            out iArrayId,
                                                            out sArrayIsConnected,
                                                            out strArrayGatewayMac,
                                                            out strArrayISP,
                                                            out lArrayBandwidthUp,
                                                            out lArrayBandwidthDown,
                                                            out lArrayLeaseTime);

                for (Int32 n = 0; n < strArrayName.Length; n++)
                {
                    try
                    {
                        // Every parallel array is indexed with n. A shorter array throws for that
                        // n, and the per-item catch logs it before the loop moves on.
                        Isp isp = new Isp(strArrayGateway[n],
                                            strArrayName[n],
                                            iArrayId[n],
                                            sArrayIsConnected[n],
                                            strArrayGatewayMac[n],
                                            strArrayISP[n],
                                            lArrayBandwidthUp[n],
                                            lArrayBandwidthDown[n],
                                            lArrayLeaseTime[n]);

                        if (null == isp)
                        {
                            if (false == forced_reinit)
                            {
                                _Logger.Warn(string.Format("{0}: iteration {1}, strArrayName.Length={2} - {3} - failed to create Isp", "DiscoverGateways", n, strArrayName.Length, strArrayName[n]));
                            }

                            continue;
                        }

                        Isp stored_isp = null;
                        // An existing entry is always overwritten with the fresh Isp. A difference
                        // in gateway, name or id is only reported in the log.
                        if (this._dictSsid2Isp.TryGetValue(strArrayName[n], out stored_isp))
                        {
                            if (strArrayGateway[n] != stored_isp.strGatewayMACAddress ||
                                strArrayName[n] != stored_isp.strNetworkName ||
                                iArrayId[n] != stored_isp.iGatewayID)
                            {
                                if (false == forced_reinit && null != this._Logger)
                                {
                                    this._Logger.Warn(string.Format("{0}: MISMATCH: id {1}, {2}, {3} != id {4}, {5}, {6}",
                                        "DiscoverGateways", iArrayId[n], strArrayName[n], strArrayGateway[n], stored_isp.iGatewayID, stored_isp.strNetworkName, stored_isp.strGatewayMACAddress));
                                }
                            }

                            try
                            {
                                this._dictSsid2Isp[strArrayName[n]] = isp;
                            }
                            catch (Exception ex)
                            {
                                if (null != this._Logger)
                                {
                                    this._Logger.Error(string.Format("{0}: iteration {1}, strArrayName.Length={2} -_dictSsid2Isp[] update EXCEPTION - {3}", "DiscoverGateways", n, strArrayName.Length, ex.Message));
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                // Add cannot collide here, because TryGetValue just reported the
                                // key as missing.
                                this._dictSsid2Isp.Add(strArrayName[n], isp);
                            }
                            catch (Exception ex)
                            {
                                if (null != this._Logger)
                                {
                                    this._Logger.Error(string.Format("{0}:iteration {1}, strArrayName.Length={2} - _dictSsid2Isp.Add() EXCEPTION - {3}", "DiscoverGateways", n, strArrayName.Length, ex.Message));
                                }
                            }
                        }

                        if (false == forced_reinit && null != this._Logger)
                        {
                            this._Logger.Warn(string.Format("{0}: FOUND: id {1}, {2}, {3}, DLBW {4}, conn {5}",
                                                            "DiscoverGateways",
                                                            isp.iGatewayID,
                                                            isp.strNetworkName,
                                                            isp.strGatewayMACAddress,
                                                            isp.lBandwidthDown,
                                                            isp.bCurrentlyConnected));
                        }
                    }
                    catch (Exception ex)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error(string.Format("{0}:iteration {1} - loop EXCEPTION - {2}", "DiscoverGateways", n, ex.Message));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("DiscoverGateways - exception: " + ex.Message);
                }
            }

            // The final count is logged after the outer catch, so it also reports entries added
            // before a failure.
            if (false == forced_reinit && null != this._Logger)
            {
                this._Logger.Warn(string.Format("{0}: --------------- END -------------------- [found {1}]", "DiscoverGateways", this._dictSsid2Isp.Count));
            }
        }
        //
        //
        //
        internal void SetCategoryRule(string CategoryName, Int32 iPriority)
        {
            // Applies a category priority through the categories manager, building the BWC chain
            // first if needed. Unlike the property setters, it rethrows, and it does not release
            // the managers on failure. If the manager still cannot be built, the call returns
            // without doing anything.
            try
            {
                if (null == this._pICategoriesManager)
                {
                    this.InitializeBWC();
                }

                if (null != this._pICategoriesManager)
                {
                    // set the category rule
                    this._pICategoriesManager.SetCategoryRule(CategoryName, false, true, iPriority, -1, -1);
                }
            }
            catch (Exception e)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("CategoryBWCJsonValue: EXCEPTION - " + e.Message);
                }
                throw;
            }
        }
        //
        //
        //
        private string CategoryListBWCJsonValue
        {
            // Lists every category with its priority as a JSON array of [name, priority] pairs,
            // sorted by ascending priority and with the priority written as a string: categories
            // A=2 and B=1 give [["B","1"],["A","2"]]. Only the priority is used from each rule;
            // the other out values are dropped. On an exception the BWC chain is released, and the
            // text built so far is closed with ] and returned.
            get
            {
                string str = "[";

                try
                {
                    if (null == this._pICategoriesManager)
                    {
                        this.InitializeBWC();
                    }

                    if (null != this._pICategoriesManager)
                    {
                        string[] strArrayName;

                        // GetCategoryList returns the names through an out array. A null result is
                        // logged and gives [].
                        this._pICategoriesManager.GetCategoryList(out strArrayName);

                        if (null != strArrayName)
                        {
                            List<BWCCategory> list = new List<BWCCategory>();

                            for (int n = 0; n < strArrayName.Length; n++)
                            {
                                Boolean bInclude;
                                Boolean bAddOnly;
                                Int32 iPriority;
                                Int32 lUpLimit;
                                Int32 lDownLimit;

                                this._pICategoriesManager.GetCategoryRule(strArrayName[n],
                                                                            out bInclude,
                                                                            out bAddOnly,
                                                                            out iPriority,
                                                                            out lUpLimit,
                                                                            out lDownLimit);

                                list.Add(new BWCCategory(strArrayName[n], iPriority));
                            }

                            // List.Sort is not stable, so categories with equal priorities have no
                            // defined order.
                            list.Sort((a, b) =>
                            {
                                return a.Priority.CompareTo(b.Priority);
                            });

                            bool addcomma = false;
                            foreach (BWCCategory item in list)
                            {
                                if (addcomma == true)
                                {
                                    str += ",";
                                }

                                str += "[\"" + item.Category + "\",\"" + item.Priority.ToString() + "\"]";
                                addcomma = true;
                            }
                        }
                        else
                        {
                            if (null != this._Logger)
                            {
                                this._Logger.Info("CategoryListBWCJsonValue:[get] result strArrayName is null");
                            }
                        }
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("CategoryListBWCJsonValue:[get] _pICategoriesManager is null");
                        }
                    }
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("CategoryListBWCJsonValue: BWC get priority application failed. " + e.Message);
                    }

                    this.ReleaseBWC();
                }

                str += "]";

                return str;
            }
        }
        //
        //
        //
        private string TrafficPriorityValue
        {
            get
            {
                // Returns the cached priority list text as stored; it is not read back from the
                // BWC managers.
                return (string)NetworkPlugin.Settings.Settings.CacheOfTrafficPriority.Value;
            }
            set
            {
                string inlist = value;
                // A value without both [ and ] is taken as one category name to move to the front.
                // It must be a default category, and the stored list is that name followed by the
                // other defaults in their default order. Example: defaults ["A","B","C"] and input
                // B store ["B","A","C"].
                if (inlist.IndexOf('[') < 0 ||
                    inlist.IndexOf(']') < 0)
                {
                    // single
                    if (false == NetworkPlugin.Network.IsInDefaultTorritixCategoryArray(inlist))
                    {
                        string strError = "TrafficPriorityValue: invalid input string: " + value;

                        if (null != this._Logger)
                        {
                            this._Logger.Error(strError);
                        }

                        throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.ValueOutOfRange, strError);
                    }

                    string strOutlist = "[\"" + inlist + "\"";

                    foreach (string sc in NetworkPlugin.Network._DefaultNetworkTrafficCategoriesByPriorityList)
                    {
                        if (sc != inlist)
                        {
                            strOutlist += ",\"" + sc + "\"";
                        }
                    }
                    strOutlist += "]";

                    // No BWC manager is called here; only the cached setting and its persisted
                    // copy change.
                    NetworkPlugin.Settings.Settings.CacheOfTrafficPriority.Value = strOutlist;
                    NetworkPlugin.Settings.Persist.PullAndSaveSettings();
                }
                else
                {
                    // assume json array of strings
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(string[]));
                    // Otherwise the value must be a JSON array of exactly three default categories
                    // with no repeats, and it is stored verbatim once all checks pass. A parse
                    // error here is not caught, so it reaches the caller as a serializer exception
                    // rather than a PluginSettingException.
                    MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(value));
                    string[] result = (string[])serializer.ReadObject(ms);

                    if (null != result)
                    {
                        // Exactly three entries are required. A shorter or longer array fails with
                        // FailCode.UnsupportedValue before any names are checked.
                        if (3 != result.Length)
                        {
                            string strError = "TrafficPriorityValue: invalid input string: " + value;

                            if (null != this._Logger)
                            {
                                this._Logger.Error(strError);
                            }

                            throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.UnsupportedValue, strError);
                        }

                        // verify the array
                        List<string> checklist = new List<string>();
                        foreach (string sc in result)
                        {
                            if (false == NetworkPlugin.Network.IsInDefaultTorritixCategoryArray(sc))
                            {
                                string strError = "TrafficPriorityValue: invalid input string: " + value;

                                if (null != this._Logger)
                                {
                                    this._Logger.Error(strError);
                                }

                                throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.ValueOutOfRange, strError);
                            }

                            // checklist collects the names already seen, so a second occurrence of
                            // any category fails the whole value.
                            if (true == checklist.Contains(sc))
                            {
                                string strError = "TrafficPriorityValue: invalid duplicate input string: " + value;

                                if (null != this._Logger)
                                {
                                    this._Logger.Error(strError);
                                }

                                throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.ValueOutOfRange, strError);
                            }

                            checklist.Add(sc);
                        }
                    }
                    else
                    {
                        string strError = "TrafficPriorityValue: invalid input string: " + value;

                        if (null != this._Logger)
                        {
                            this._Logger.Error(strError);
                        }

                        throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDInRangeListError, strError);
                    }

                    // As in the single-name branch, only the cache and its persisted copy change.
                    NetworkPlugin.Settings.Settings.CacheOfTrafficPriority.Value = value;
                    NetworkPlugin.Settings.Persist.PullAndSaveSettings();
                }
            }
        }
        //
        //
        //
        private string CategoryBWCJsonValue
        {
            // Write-only. Expects a JSON array whose first item is a category name and whose
            // second is an integer priority, such as ["A","2"], and forwards them to
            // SetCategoryRule on the manager; items after the second are ignored. Short arrays and
            // a null parse are logged. A non-numeric priority throws from Int32.Parse and is
            // logged in the catch, without releasing the BWC chain.
            set
            {
                try
                {
                    if (null == this._pICategoriesManager)
                    {
                        this.InitializeBWC();
                    }

                    if (null != this._pICategoriesManager)
                    {
                        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(string[]));
                        MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(value));
                        string[] result = (string[])serializer.ReadObject(ms);

                        if (null != result)
                        {
                            if (result.Length >= 2)
                            {
                                string CategoryName = result[0];
                                Int32 iPriority = Int32.Parse(result[1]);

                                // set the category rule
                                this._pICategoriesManager.SetCategoryRule(CategoryName, false, true, iPriority, -1, -1);
                            }
                            else
                            {
                                if (null != this._Logger)
                                {
                                    this._Logger.Error(string.Format("{0}: Error: result.Length {1} < 2", "CategoryBWCJsonValue", result.Length));
                                }
                            }
                        }
                        else
                        {
                            if (null != this._Logger)
                            {
                                this._Logger.Error("CategoryBWCJsonValue: Error: result is null");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("CategoryBWCJsonValue: EXCEPTION - " + e.Message);
                    }
                }
            }
        }
        //
        //
        //
        /*
         * some of the special characters in bwc rule setting path. NONE seems to work
         * test: nonexistedapp_rule_all
         * ()
         * \(\)
         * \(
         * 
         * goals - GOOD 
         * quotation mark -  nonexistedapp_rule\"
         * \ - nonexistedapp_rule\
         */
        private string PriorityApplicationBWCValue
        {
            // Returns a comma-separated list, without spaces, of the process names whose rule has
            // priority 1, such as "a.exe,b.exe", or an empty string when there are none or on
            // failure. Processes are listed through GetProcessList and then GetProcessRule is
            // called per name, because the priority checked comes from the rule. An exception
            // releases the BWC chain.
            get
            {
                // init result
                string strRetValue = "";

                try
                {
                    if (null == this._pIRulesManager)
                    {
                        this.InitializeBWC();
                    }

                    if (null != this._pIRulesManager)
                    {
                        string[] strArrayName;
                        string[] strArrayProcessPath;
                        string[] strArrayDomain;
                        Boolean[] sArrayIsIncluded;
                        Int32[] iArrayPriority;
                        Int32[] iArrayDownPriority;
                        Int64[] lArrayUploadRateLimit;
                        Int64[] lArrayDownloadRateLimit;
                        Int64[] lArrayUploadRateBorrowed;
                        Int64[] lArrayDownloadRateBorrowed;
                        Int32[] iArrayBytesUploaded;
                        Int32[] iArrayBytesDownloaded;

                        // Only the names array is used from this call; the other out arrays are
                        // filled and ignored.
                        this._pIRulesManager.GetProcessList(false,
                                                            out strArrayName,
                                                            out strArrayProcessPath,
                                                            out strArrayDomain,
                                                            out sArrayIsIncluded,
                                                            out iArrayPriority,
                                                            out iArrayDownPriority,
                                                            out lArrayUploadRateLimit,
                                                            out lArrayDownloadRateLimit,
                                                            out lArrayUploadRateBorrowed,
                                                            out lArrayDownloadRateBorrowed,
                                                            out iArrayBytesUploaded,
                                                            out iArrayBytesDownloaded);

                        bool firstwritten = false; // no trailing spaces JIC

                        // give back a string of all of the prioritized items (comma separated apps)
                        for (Int32 n = 0; n < strArrayName.Length; n++)
                        {
                            string strDomain;
                            Boolean bInclude, bAddOnly;
                            Int32 iDownPriority, iUpPriority, iPriority;

                            this._pIRulesManager.GetProcessRule(strArrayName[n],
                                                                out strDomain,
                                                                out bInclude,
                                                                out bAddOnly,
                                                                out iPriority,
                                                                out iDownPriority,
                                                                out iUpPriority);

                            // Only priority 1, the value the setter below writes, counts as
                            // prioritized. Rules written by UnsetPriorityApplicationBWCValue use
                            // -1 and are left out.
                            if (1 == iPriority)
                            {
                                if (true == firstwritten)
                                {
                                    strRetValue += ",";
                                }

                                strRetValue += strArrayName[n];
                                firstwritten = true;
                            }
                        }
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("PriorityApplicationBWCValue:[get] _pIRulesManager is null");
                        }
                    }
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("PriorityApplicationBWCValue: BWC get priority application failed. " + e.Message);
                    }

                    this.ReleaseBWC();
                }
                return strRetValue;
            }
            set
            {
                try
                {
                    if (null == this._pIRulesManager)
                    {
                        this.InitializeBWC();
                    }

                    if (null != this._pIRulesManager)
                    {
                        // An empty string, the two-character text '' or "0" clears every process
                        // and domain rule at once. Single rules are changed through
                        // UnsetPriorityApplicationBWCValue instead.
                        if (value.Length <= 0 || value == "''" || value == "0")
                        {
                            if (null != this._Logger)
                            {
                                this._Logger.Info("PriorityApplicationBWCValue: [SET] clearing all rules [value=" + value + "]");
                            }

                            this._pIRulesManager.ClearProcessDomainRules();
                        }
                        else
                        {
                            // a) do not backslash escape the quote, the api itself in the following action
                            //    for example: iRulesManager->SetProcessRule(_T("chrome_\"_Rule"), _T("chrome_\""), _T(""), false, true, 1, -1, -1);
                            // b) other special characters seem to accepted as long as the name is not exactly containing: the empty string, double-quote, or a
                            //    single backslash only
                            // results - goals
                            // 1) quotation mark -  nonexistedapp_rule\"
                            // 2) \ - nonexistedapp_rule\

                            if (null != this._Logger)
                            {
                                this._Logger.Info("PriorityApplicationBWCValue: [SET] setting rule for " + value);
                            }

                            // The value is used as the process name and, with _Rule appended, as
                            // the rule name; "chrome.exe" gives rule "chrome.exe_Rule" with
                            // priority 1. One call adds one application, and a comma-separated
                            // list is passed through as a single name.
                            this._pIRulesManager.SetProcessRule(
                                                                value,
                                                                value + "_Rule",
                                                                "",
                                                                false,
                                                                true,
                                                                1,
                                                                -1,
                                                                -1);
                        }
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("PriorityApplicationBWCValue:[set] _pIRulesManager is null. [value = " + value + "]");
                        }
                    }
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("PriorityApplicationBWCValue: BWC set priority application " + value + " failed. " + e.Message);
                    }

                    this.ReleaseBWC();
                }
            }
        }
        //
        //
        //
        private string UnsetPriorityApplicationBWCValue
        {
            get
            {
                return "";
            }
            set
            {
                // Rewrites the rule for the given process with the same naming pattern as the
                // setter above, but with the second flag false and priority -1. That drops it from
                // PriorityApplicationBWCValue's list, which keeps only priority 1. A failure
                // releases the BWC chain. The getter always returns an empty string.
                try
                {
                    if (null == this._pIRulesManager)
                    {
                        this.InitializeBWC();
                    }

                    if (null != this._pIRulesManager)
                    {
                        this._pIRulesManager.SetProcessRule(
                                                            value,
                                                            value + "_Rule",
                                                            "",
                                                            false,
                                                            false,
                                                            -1,
                                                            -1,
                                                            -1);
                    }
                    else
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("UnsetPriorityApplicationBWCValue:[set] _pIRulesManager is null. [value = " + value + "]");
                        }
                    }
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("UnsetPriorityApplicationBWCValue: BWC unset priority for application " + value + " failed. " + e.Message);
                    }

                    this.ReleaseBWC();
                }
            }
        }
        //
        //
        //
        private string TelemetryDataSummaryJsonValue
        {
            get
            {
                // Raw summary JSON as the service reports it. The interface property is spelled
                // TelemtrySummaryStatsJson, and the reflection lookup needs that exact spelling.
                return GetECSvc_simpletype<string>("TelemtrySummaryStatsJson");
            }
        }
        //
        //
        //
        private string GetTelemetryDataSummary(ref TelemtrySummaryStats result_stats)
        {
            // Parses the summary statistics JSON into TelemtrySummaryStats and returns a
            // tab-aligned text report. When result_stats is non-null, its six fields are
            // overwritten with the parsed values, which is how PollSendECNS_Telemetry gets the
            // numbers; with null nothing is copied. Parsing uses ASCII bytes and is not wrapped in
            // a try, so a malformed value throws to the caller.
            string telemetry_json = GetECSvc_simpletype<string>("TelemtrySummaryStatsJson");

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(TelemtrySummaryStats));
            MemoryStream ms = new MemoryStream(Encoding.ASCII.GetBytes(telemetry_json));
            TelemtrySummaryStats tstatsresult = (TelemtrySummaryStats)serializer.ReadObject(ms);

            // provide backdoor copy
            if (null != result_stats)
            {
                result_stats.Timestamp = tstatsresult.Timestamp;
                result_stats.NumberOfTimes_PrioritizedData = tstatsresult.NumberOfTimes_PrioritizedData;
                result_stats.NumberOfTimes_VoiceModeWithData = tstatsresult.NumberOfTimes_VoiceModeWithData;
                result_stats.NumberOfTimes_TrafficShapedData = tstatsresult.NumberOfTimes_TrafficShapedData;
                result_stats.NumberOfTimes_SwitchedToBetterAP = tstatsresult.NumberOfTimes_SwitchedToBetterAP;
                result_stats.NumberOfTimes_SwitchedToBetterNetwork = tstatsresult.NumberOfTimes_SwitchedToBetterNetwork;
            }

            // The report's second line prints NumberOfTimes_TrafficShapedData and the third prints
            // NumberOfTimes_PrioritizedData. PollSendECNS_Telemetry pairs the same labels with the
            // same fields.
            return
            "\n" + "Telemetry Key Data Statistics" + "\n" + "\n" +
            "Start Time:\t\t\t\t\t\t\t\t\t\t" + tstatsresult.Timestamp + "\n" +
            "Number of times ExpressConnect prioritized data:\t\t\t\t\t" + tstatsresult.NumberOfTimes_TrafficShapedData.ToString() + "\n" +
            "Number of times Bandwidth usage is over 90% with Optimize Network Traffic enabled:\t" + tstatsresult.NumberOfTimes_PrioritizedData.ToString() + "\n" +
            "Number of times ExpressConnect entered voice mode when other traffic was present:\t" + tstatsresult.NumberOfTimes_VoiceModeWithData.ToString() + "\n" +
            "Number of times ExpressConnect AP Selection service switched to a better AP:\t\t" + tstatsresult.NumberOfTimes_SwitchedToBetterAP.ToString() + "\n" +
            "Number of times ExpressConnect AP Selection service switched to a better Network:\t" + tstatsresult.NumberOfTimes_SwitchedToBetterNetwork.ToString() + "\n";
        }
        //
        //
        //
        private string TelemetryDataSummaryValue
        {
            get
            {
                // A null reference means the parsed values are not copied anywhere; only the text
                // is used.
                TelemtrySummaryStats tstatsresult = null;

                return this.GetTelemetryDataSummary(ref tstatsresult);
            }
        }
        //
        //
        //
        public bool InspectWifiLink(ref InspectWifiLinkResult result)
        {
            // Runs the link test in non-throwing mode and reports success. The details arrive in
            // result, whose return code is 0 on success and -1 to -7 for the failure cases that
            // DoDiag1 sets.
            bool success = false;
            this.DoDiag1(ref result, ref success);
            return success;
        }
        //
        //
        //
        internal string DoDiag1(ref InspectWifiLinkResult result, ref bool success, bool throwinstead = false)
        {
            // Runs the service's diagnostic on adapter 0, returns a text report and fills result.
            // Checks run in order: service present and running (-1), then adapter present, enabled
            // and radio on (-2), then the diagnostic. A status of ok or scan gives a full report:
            // scan is -3, a VPN -4, speed below 0.05 is -5, otherwise success (0). Without a
            // usable status the code is -6 when not connected, else -7. With throwinstead, each
            // failure throws PluginSettingException with FailCode.GeneralFailure instead.
            int retval = 0;
            string InspectWifiRet = "Successfully, completed test";
            string usemsg = "";
            success = false;

            // extra touchpoint, just in case we've been asleep to please windows
            if (null != NetworkPlugin.Network._ExpressConnect)
            {
                // UpdateArt is refreshed before IsRunning is read below, the same order the
                // setters use.
                NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
            }

            if (null == NetworkPlugin.Network._ExpressConnect || false == NetworkPlugin.Network._ExpressConnect.IsRunning)
            {
                usemsg = "Service not available";

                if (throwinstead)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error(usemsg);
                    }
                    throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.GeneralFailure, usemsg);
                }

                // The -1 result carries an empty SSID, scores of -1, zero rates and unknown
                // classes, with the message as its text.
                retval = -1;
                InspectWifiRet = usemsg;
                result = new InspectWifiLinkResult("", -1, -1, 0, 0, 0, "unknown", "unknown", retval, InspectWifiRet);
                return "\n" + usemsg + "\n";
            }

            // Adapter 0 must exist, be enabled and have its radio on. The || short-circuits, so
            // APS is not indexed when there are no adapters.
            if (0 == NetworkPlugin.Network._ExpressConnect.NumberWifiAdapters ||
                false == NetworkPlugin.Network._ExpressConnect.APS[0].Enabled ||
                false == NetworkPlugin.Network._ExpressConnect.APS[0].RadioEnabled)
            {
                usemsg = "No Wifi found";
                if (throwinstead)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error(usemsg);
                    }
                    throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.GeneralFailure, usemsg);
                }

                retval = -2;
                InspectWifiRet = usemsg;
                result = new InspectWifiLinkResult("", -1, -1, 0, 0, 0, "unknown", "unknown", retval, InspectWifiRet);
                return "\n" + usemsg + "\n";
            }

            // worstscore and bestscore start at -1, meaning no score seen yet. They span both the
            // profiled candidates and the no-profile candidates.
            int worstscore = -1;
            int bestscore = -1;
            try
            {
                if (null != NetworkPlugin.Network._ExpressConnect)
                {
                    List<Candidate> list;

                    // A null or empty candidate list is skipped. Both lists feed the same minimum
                    // and maximum.
                    list = NetworkPlugin.Network._ExpressConnect.APS[0].CandidatesList;
                    if (null != list && list.Count > 0)
                    {
                        foreach (Candidate candi in list)
                        {
                            try
                            {
                                // score is text on each candidate and is parsed per entry; an
                                // entry that does not parse is logged and skipped.
                                int thiscori = Int32.Parse(candi.score);
                                // Testing -1 == worstscore makes the first parsed score the
                                // initial minimum.
                                if (-1 == worstscore || thiscori < worstscore)
                                {
                                    worstscore = thiscori;
                                }
                                if (thiscori > bestscore)
                                {
                                    bestscore = thiscori;
                                }
                            }
                            catch (Exception e)
                            {
                                if (null != this._Logger)
                                {
                                    this._Logger.Error("DoDiag1: Candidates Score Parse EXCEPTION - " + e.Message);
                                }
                            }
                        }
                    }

                    list = NetworkPlugin.Network._ExpressConnect.APS[0].NoProfileCandidatesList;
                    if (null != list && list.Count > 0)
                    {
                        foreach (Candidate candi in list)
                        {
                            try
                            {
                                int thiscori = Int32.Parse(candi.score);
                                if (-1 == worstscore || thiscori < worstscore)
                                {
                                    worstscore = thiscori;
                                }
                                if (thiscori > bestscore)
                                {
                                    bestscore = thiscori;
                                }
                            }
                            catch (Exception e)
                            {
                                if (null != this._Logger)
                                {
                                    this._Logger.Error("DoDiag1: Non-Candidates Score Parse EXCEPTION - " + e.Message);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("DoDiag1: Candidates EXCEPTION - " + e.Message);
                }
            }

            int max_possible_score = -1;
            int max_possible_score_mid = -1;
            int max_possible_score_low = -1;
            string APAdapterHighestPHYClass_prefixed = "802.11";
            ExpressConnectApi.Diag1 ds = null;
            try
            {
                // dummy sample call as Art work around.  the impl. of this call needs to change in ECNS
                var dummy =
                    NetworkPlugin.Network._ExpressConnect.APScoreMaxDefault;

                max_possible_score =
                    (Int32)NetworkPlugin.Network._ExpressConnect.APScoreMaxDefault_AC;
                // A zero read for a maximum score is turned into -1, the same "none" value the
                // candidate scores use.
                if (max_possible_score == 0)
                {
                    max_possible_score = -1;
                }

                max_possible_score_mid =
                    (Int32)NetworkPlugin.Network._ExpressConnect.APScoreMaxDefault_Mid_AC;
                if (max_possible_score_mid == 0)
                {
                    max_possible_score_mid = -1;
                }

                max_possible_score_low =
                    (Int32)NetworkPlugin.Network._ExpressConnect.APScoreMaxDefault_Low_AC;
                if (max_possible_score_low == 0)
                {
                    max_possible_score_low = -1;
                }

                var APAdapterHighestPHYClass =
                    NetworkPlugin.Network._ExpressConnect.APS[0].AdapterHighestPHYClass;
                // The adapter class is prefixed with 802.11 unless it already equals that text, so
                // ac becomes 802.11ac. This value appears only in the results for the -6 and -7
                // cases.
                if (APAdapterHighestPHYClass != "802.11")
                {
                    APAdapterHighestPHYClass_prefixed = "802.11" + APAdapterHighestPHYClass;
                }

                // Artificial Reset the request (kow more than 30 seconds since last thing)
                NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                // Diag1(0) returns JSON that is parsed from ASCII bytes into
                // ExpressConnectApi.Diag1. Any failure leaves ds null, which leads to the -6 or -7
                // ending below.
                var astr = NetworkPlugin.Network._ExpressConnect.Diag1(0);

                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ExpressConnectApi.Diag1));
                MemoryStream ms = new MemoryStream(Encoding.ASCII.GetBytes(astr));
                ds = (ExpressConnectApi.Diag1)serializer.ReadObject(ms);
            }
            catch (Exception e)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("DoDiag1: EXCEPTION - " + e.Message);
                }
            }

            if (null != ds)
            {
                // Only the statuses ok and scan produce a report. Every other status falls through
                // to the -6 and -7 checks below.
                if (ds.status == "ok" || ds.status == "scan")
                {
                    string tmi;
                    tmi = "\nTest Results\n";

                    double speedtime = 0;
                    try
                    {
                        // blast holds the measured speed and is parsed with the current culture's
                        // number format. If it does not parse, speedtime stays 0, and unless the
                        // status is scan the test later reports -5, or -4 when a VPN is present.
                        speedtime = double.Parse(ds.blast);
                    }
                    catch (Exception e)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("DoDiag1: failed to parse diag1.blast=" + ds.blast + " - " + e.Message);
                        }
                    }

                    // map the apscore where:
                    // [last(192/203) -> 98] [Candies[last].score -> 50] [Candies[0].score -> 50] [first(93/32) -> 50]
                    // [first(93/32) -> 50] [Candies[0].score -> 50] [Candies[last].score -> 50] [last(192/203) -> 98] 
                    int apscorecurrent = -1;
                    int apscoretoshow = -1;
                    try
                    {
                        // If apscore does not parse, both the raw and the mapped scores stay -1,
                        // and the report shows -1 out of 100.
                        apscorecurrent = int.Parse(ds.apscore);
                        // The current score is mapped linearly onto 50..98 using the worst and
                        // best candidate scores: 50 + (current - worst) / (best - worst) * 48.
                        // Example: worst 100, best 200 and current 150 give 50 + (int)(0.5 * 48) =
                        // 74. Without a usable spread (no parsed candidates, or all scores equal),
                        // the score shown is 98.
                        if (-1 != worstscore && -1 != bestscore && worstscore < bestscore)
                        {
                            apscoretoshow = 50 + (int)((((double)(apscorecurrent - worstscore)) / ((double)(bestscore - worstscore))) * (98 - 50));
                        }
                        else
                        {
                            apscoretoshow = 98;
                        }
                    }
                    catch (Exception e)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("DoDiag1: Failed to parse int from: '" + ds.apscore + "' - Exception " + e.Message);
                        }
                    }

                    tmi += "Network:\t\t\t" + NetworkPlugin.Network._ExpressConnect.APS[0].CurrentNetworkSsid + "\n";
                    tmi += "AP Score:\t\t\t" + apscoretoshow.ToString() + " out of 100\n";
                    // speedtime prints with at most two decimals: 12 prints as 12 and 3.14159 as
                    // 3.14.
                    tmi += "Speed to router:\t\t" + speedtime.ToString("0.##") + " mbps\n";
                    tmi += "router class:\t\t\t" + ds.apclass + "\n";
                    tmi += "adapter class:\t\t\t" + ds.adapterclass + "\n";

                    // A scan still produces the full report text and result; only the code and
                    // message change, and with throwinstead the exception takes their place.
                    if (ds.status == "scan")
                    {
                        retval = -3;
                        InspectWifiRet = "Unable to complete link test due Wifi scan in progress";
                        usemsg = InspectWifiRet;
                        if (throwinstead)
                        {
                            if (null != this._Logger)
                            {
                                this._Logger.Error(usemsg);
                            }
                            throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.GeneralFailure, usemsg);
                        }
                    }
                    else if (speedtime < 0.05 || NetworkPlugin.Network._ExpressConnect.VPNFound)
                    {
                        // VPNFound takes precedence: with a VPN the code is -4 whatever the speed,
                        // so -5 means a speed below 0.05 with no VPN.
                        if (NetworkPlugin.Network._ExpressConnect.VPNFound)
                        {
                            retval = -4;
                            InspectWifiRet = "Unable to complete link test due to presence of VPN";
                        }
                        else
                        {
                            retval = -5;
                            InspectWifiRet = "Unable to complete link test due to network error";
                        }

                        usemsg = InspectWifiRet;
                        if (throwinstead)
                        {
                            if (null != this._Logger)
                            {
                                this._Logger.Error(usemsg);
                            }
                            throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.GeneralFailure, usemsg);
                        }
                    }
                    else
                    {
                        success = true;
                    }

                    // The final message is appended to the report with a full stop, for success
                    // and for -3, -4 and -5 alike.
                    tmi += "\n" + InspectWifiRet + ".";

                    // The two link rates of adapter 0 are divided by 1000.0 before they go into
                    // the result; the text report does not include them.
                    result = new InspectWifiLinkResult(NetworkPlugin.Network._ExpressConnect.APS[0].CurrentNetworkSsid,
                        apscorecurrent,
                        apscoretoshow,
                        speedtime,
                        NetworkPlugin.Network._ExpressConnect.APS[0].ConnectedLinkRateTX / 1000.0,
                        NetworkPlugin.Network._ExpressConnect.APS[0].ConnectedLinkRateRX / 1000.0,
                        ds.apclass,
                        ds.adapterclass,
                        retval,
                        InspectWifiRet);

                    return tmi;
                }
            }

            // got here, not ok
            if (NetworkPlugin.Network._ExpressConnect.APS[0].CurrentNetworkSsid == "" || (null != ds && ds.status == "error, not connected"))
            {
                // This branch is reached when the diagnostic could not be parsed or returned a
                // status other than ok or scan. An empty current SSID, or the status text "error,
                // not connected", gives -6.
                retval = -6;
                InspectWifiRet = "Unable to perform test due to Wifi being disconnected";
                usemsg = InspectWifiRet;
                if (throwinstead)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error(usemsg);
                    }
                    throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.GeneralFailure, usemsg);
                }

                result = new InspectWifiLinkResult("", -1, -1, 0, 0, 0, "unknown", APAdapterHighestPHYClass_prefixed, retval, InspectWifiRet);
                return "\n" + usemsg + "\n";
            }

            // Every remaining case ends here with -7, for example a connected adapter with an
            // unrecognized status or a diagnostic that failed to parse.
            retval = -7;
            InspectWifiRet = "Unable to perform test due service error";
            usemsg = InspectWifiRet;

            if (throwinstead)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error(usemsg);
                }
                throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.GeneralFailure, usemsg);
            }

            result = new InspectWifiLinkResult("", -1, -1, 0, 0, 0, "unknown", APAdapterHighestPHYClass_prefixed, retval, InspectWifiRet);
            return "\nSerice Error\n";
        }
        //
        //
        //
        public bool ExpressConnectMethod(bool sampleFlag)
        {
            // Returns true for any input; the flag is not read.
            return true;
        }

        //
        //
        //
        public List<Candidate> GetCandidatesList()
        {
            // These list accessors pass straight through to adapter 0 with no null checks or catch
            // blocks, so a missing service or adapter throws to the caller, unlike the property
            // accessors above.
            return NetworkPlugin.Network._ExpressConnect.APS[0].CandidatesList;
        }
        //
        //
        //
        public List<Candidate> GetNonCandidatesList()
        {
            return NetworkPlugin.Network._ExpressConnect.APS[0].NoProfileCandidatesList;
        }
        //
        //
        //
        public List<DenylistEntry> GetDenyList()
        {
            return NetworkPlugin.Network._ExpressConnect.APS[0].Denylist;
        }
        //
        //
        //
        public void SetDenylist(ref List<DenylistEntry> list)
        {
            try
            {
                // Replaces adapter 0's whole deny list after refreshing UpdateArt; the ref
                // parameter is only read. A failure is logged and not reported to the caller.
                NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                NetworkPlugin.Network._ExpressConnect.APS[0].Denylist = list;
            }
            catch (Exception e)
            {
                if (null != this._Logger)
                {
                    _Logger.Error("SetDenylist:[set] failed " + e.Message);
                }
            }
        }
        //
        //
        //
        public List<AllowlistEntry> GetAllowList()
        {
            return NetworkPlugin.Network._ExpressConnect.APS[0].Allowlist;
        }
        //
        //
        //
        public void SetAllowlist(ref List<AllowlistEntry> list)
        {
            try
            {
                // Same pattern for the allow list: a whole-list replacement whose failure is only
                // logged. The list is not checked against profiled networks here.
                NetworkPlugin.Network._ExpressConnect.UpdateArt = Art.Make();
                NetworkPlugin.Network._ExpressConnect.APS[0].Allowlist = list;
            }
            catch (Exception e)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("SetAllowlist:[set] failed " + e.Message);
                }
            }
        }
        //
        // Get a property value from the Network service.
        //
        public T GetSettingValue<T>(string propertyName)
        {
            // Dispatches a property name to its accessor and casts the boxed result to T. For
            // value types that cast is an unboxing, so T must be exactly the accessor's type: bool
            // for flags, ulong for NumberWifiAdapters and the UInt64 values, uint for
            // NonConferenceAppsBandwidthLimit and DBWMProbeMonthBudgetMB, int for
            // ScoreDiffPercentage, and string for JSON and text. Asking for int on a ulong value
            // throws InvalidCastException. An unknown name throws PluginSettingException.
            if (null != this._Logger) { this._Logger.Info("-->ExternalService:GetSettingValue: " + propertyName); }

            // put this back to help resolve settings changed after plugin started
            this.StartupOurServices();
            
            // StartupOurServices above runs on every read, so even cached values such as State are
            // fetched only after services are started and the BWC chain may have been rebuilt.
            object objValue;

            // Determine which property value to get
            switch (propertyName)
            {
                case "State":
                    // State, like the other cached settings, reads the cache rather than the
                    // service.
                    objValue = this.NetworkStateValue;
                    break;
                case "ServiceAvailable":
                    // ServiceAvailable can release and rebuild the BWC chain as a side effect.
                    objValue = this.ServiceAvailableValue;
                    break;
                case "NumberWifiAdapters":
                    objValue = this.NumberWifiAdaptersValue;
                    break;
                case "SystemGuid":
                    objValue = this.SystemGuidValue;
                    break;
                case "SSIDPreferredList":
                    objValue = this.SSIDPreferredListValue;
                    break;
                case "SSIDWithinRangeList":
                    // SSIDWithinRangeList and SSIDOutOfRangeList return JSON text; the string[]
                    // forms are separate internal methods.
                    objValue = this.ProfiledNetworksJson_InRangeValue;
                    break;
                case "SSIDOutOfRangeList":
                    objValue = this.ProfiledNetworksJson_OutOfRangeValue;
                    break;
                case "AdapterName":
                    objValue = this.AdapterNameValue;
                    break;
                case "AdapterDescription":
                    objValue = this.AdapterDescriptionValue;
                    break;
                case "AdapterMac":
                    objValue = this.AdapterMacValue;
                    break;
                case "AutoSwitch":
                    objValue = this.NetworkAutoSwitchValue;
                    break;
                case "OptimizeTraffic":
                    objValue = this.OptimizeTrafficValue;
                    break;
                case "LBEnable":
                    objValue = this.LBEnableValue;
                    break;
                case "BWCEnable":
                    objValue = this.BWCEnableValue;
                    break;
                case "RTAudioDetect":
                    objValue = this.RTAudioDetectValue;
                    break;
                case "APSEnable":
                    objValue = this.APSEnableValue;
                    break;
                case "ConferenceBandwidthPerformance":
                    objValue = this.ConferenceBandwidthPerformanceValue;
                    break;
                case "NonConferenceAppsBandwidthLimit":
                    objValue = this.RTAudioDetectBWSetValue;
                    break;
                case "DBWMEnable":
                    objValue = this.DBWMEnableValue;
                    break;
                case "DBWMProbeMonthBudgetMB":
                    objValue = this.DBWMProbeMonthBudgetMBValue;
                    break;
                case "CurrentConnctionStatus":
                    objValue = this.CurrentConnctionStatusValue;
                    break;
                case "CurrentNetwork":
                    objValue = this.CurrentNetworkValue;
                    break;
                case "CurrentNetworkSsid":
                    objValue = this.CurrentNetworkSsidValue;
                    break;
                case "CurrentNetworkBssid":
                    objValue = this.CurrentNetworkBssidValue;
                    break;
                case "SuggestedNetworkSsid":
                    objValue = this.SuggestedNetworkSsidValue;
                    break;
                case "SuggestedNetworkBssid":
                    objValue = this.SuggestedNetworkBssidValue;
                    break;
                case "ScoreDifferentialThreshold":
                    objValue = this.ScoreDifferentialThresholdValue;
                    break;
                case "ConnectedLinkRateTX":
                    objValue = this.ConnectedLinkRateTXValue;
                    break;
                case "ConnectedLinkRateRX":
                    objValue = this.ConnectedLinkRateRXValue;
                    break;
                case "LatchToPrivate":
                    objValue = this.LatchToPrivateValue;
                    break;
                case "ScanInterval":
                    objValue = this.ScanIntervalValue;
                    break;
                case "ScoreDiffPercentage":
                    objValue = this.ScoreDiffPercentageValue;
                    break;
                case "HardwareUpgradeList":
                    objValue = this.HardwareUpgradeListValue;
                    break;
                case "CandidatesList":
                    objValue = this.CandidatesListJsonValue;
                    break;
                case "NonCandidatesList":
                    objValue = this.NonCandidatesListJsonValue;
                    break;
                case "Denylist":
                    objValue = this.DenylistValue;
                    break;
                case "Allowlist":
                    objValue = this.AllowlistValue;
                    break;
                case "TrafficPriority":
                    objValue = this.TrafficPriorityValue;
                    break;
                case "CategoryListBWCJson":
                    objValue = this.CategoryListBWCJsonValue;
                    break;
                case "CategoryBWCJson":
                    // CategoryBWCJson has no getter. Reading it returns null, which casts to a
                    // reference type T and throws for a value type T.
                    objValue = null;
                    break;
                case "ReportBWC":
                    // ReportBWC is the one read that throws PluginSettingException on a BWC
                    // failure instead of returning a default.
                    objValue = this.GetBWCReport();
                    break;
                case "PriorityApplicationBWC":
                    objValue = this.PriorityApplicationBWCValue;
                    break;
                case "UnsetPriorityApplicationBWC":
                    objValue = this.UnsetPriorityApplicationBWCValue;
                    break;
                case "OutdatedRouterWiFi":
                    // HaveUpgradeAP reads CurrentNetworkSsid through GetSettingValue, so this case
                    // runs StartupOurServices a second time.
                    objValue = this.HaveUpgradeAP();
                    break;
                case "TelemetryDataSummaryJson":
                    objValue = this.TelemetryDataSummaryJsonValue;
                    break;
                case "TelemetryDataSummary":
                    objValue = this.TelemetryDataSummaryValue;
                    break;
                case "TestWifiLink":
                    {
                        InspectWifiLinkResult rslt = null;
                        bool success = false;
                        // TestWifiLink runs the full diagnostic in non-throwing mode and returns
                        // only the text report; the structured result is discarded.
                        objValue = this.DoDiag1(ref rslt, ref success);
                    }
                    break;
                default:
                    objValue = null;
                    string errMsg = "-->ExternalService:GetSettingValue: " + propertyName + " is not recognized";

                    if (null != this._Logger) { this._Logger.Error(errMsg); }

                    throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDInRangeListError, errMsg);
            }

            return (T)objValue;
        }
        /// <summary>
        /// Gate for most writable settings: throws when the cached network state is false. It reads
        /// the cache through NetworkStateValue, so no service call is made.
        /// </summary>
        private void CheckNetworkStateAndThrow(string propertyName)
        {
            // check network state first
            if (false == this.NetworkStateValue)
            {
                string strError = "Cannot change network setting when Network State is false";

                if (null != this._Logger)
                {
                    this._Logger.Error(strError);
                }

                throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDInRangeListError, strError);
            }
        }
        //
        // Set a property value on the Network service.
        //
        public void SetSettingValue(string propertyName, object propertyValue)
        {
            // Routes a write by name after converting the object with System.Convert, so a string
            // such as "true" or "12" works, while an unconvertible value throws FormatException or
            // InvalidCastException before the accessor runs. Read-only and debug-only names throw
            // PluginSettingException. Most writes first require the cached network state to be on;
            // State, SSIDPreferredList and ScoreDiffPercentage skip that check.
            if (null != this._Logger) { this._Logger.Info(string.Format("-->ExternalService:{0}: {1} {2}", "SetSettingValue", propertyName, propertyValue)); }

            // put this back to help resolve settings changed after plugin started
            this.StartupOurServices();

            // Determine which property value to set.
            switch (propertyName)
            {
                case "State":
                    // State has no network-state check of its own, so it can switch the network
                    // state back on.
                    this.NetworkStateValue = System.Convert.ToBoolean(propertyValue);
                    break;
                case "ServiceAvailable":
                case "NumberWifiAdapters":
                    {
                        string strError = propertyName + " is read-only";

                        if (null != this._Logger) { this._Logger.Error(strError); }

                        throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDInRangeListError, strError);
                    }
                case "AutoSwitch":
                    this.CheckNetworkStateAndThrow(propertyName);
                    // AutoSwitch updates both the service's APS flag and the auto-switch cache.
                    this.NetworkAutoSwitchValue = System.Convert.ToBoolean(propertyValue);
                    break;
                case "OptimizeTraffic":
                    this.CheckNetworkStateAndThrow(propertyName);
                    this.OptimizeTrafficValue = System.Convert.ToBoolean(propertyValue);
                    break;
                case "LBEnable":
                    this.CheckNetworkStateAndThrow(propertyName);
                    // LBEnable is not cached; it goes straight to the multi-interface manager.
                    this.LBEnableValue = System.Convert.ToBoolean(propertyValue);
                    break;
                case "BWCEnable":
                    {
                        string strError = propertyName + " is read-only and for debug purposes only";

                        if (null != this._Logger) { this._Logger.Error(strError); }

                        throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDInRangeListError, strError);
                    }
                case "RTAudioDetect":
                    {
                        string strError = propertyName + " is read-only and for debug purposes only (try setting ConferenceBandwidthPerformance)";

                        if (null != this._Logger) { this._Logger.Error(strError); }

                        throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDInRangeListError, strError);
                    }
                case "APSEnable":
                    {
                        string strError = propertyName + " is read-only and for debug purposes only (try setting AutoSwitch)";

                        if (null != this._Logger) { this._Logger.Error(strError); }

                        throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDInRangeListError, strError);
                    }
                case "ConferenceBandwidthPerformance":
                    // After the state check, the change is refused while OptimizeTrafficValue is
                    // true, which keeps RTAudioDetect off while DBWM is on. OptimizeTrafficValue
                    // reads DBWM from the service, not from the cache.
                    this.CheckNetworkStateAndThrow(propertyName);

                    // assert the interlock here
                    if (this.OptimizeTrafficValue == true)
                    {
                        string strError = "Cannot change network setting when Network OptimizeTraffic is true";

                        if (null != this._Logger) { this._Logger.Error(strError); }

                        throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.EstablishingConnectingErr, strError);
                    }
                    this.ConferenceBandwidthPerformanceValue = System.Convert.ToBoolean(propertyValue);
                    break;
                case "NonConferenceAppsBandwidthLimit":
                    this.CheckNetworkStateAndThrow(propertyName);
                    // The value converts to UInt32; a number outside that range makes
                    // Convert.ToUInt32 throw OverflowException.
                    this.RTAudioDetectBWSetValue = System.Convert.ToUInt32(propertyValue);
                    break;
                case "DBWMEnable":
                    this.CheckNetworkStateAndThrow(propertyName);
                    // DBWMEnable writes only the service flag. It skips the RTAudioDetect handover
                    // that OptimizeTraffic performs and does not touch the optimize cache.
                    this.DBWMEnableValue = System.Convert.ToBoolean(propertyValue);
                    break;
                case "DBWMProbeMonthBudgetMB":
                    this.CheckNetworkStateAndThrow(propertyName);
                    this.DBWMProbeMonthBudgetMBValue = System.Convert.ToUInt32(propertyValue);
                    break;
                case "SSIDPreferredList":
                    // SSIDPreferredList has no network-state check. Its setter validates the names
                    // against profiled networks and throws on an unknown one.
                    this.SSIDPreferredListValue = System.Convert.ToString(propertyValue);
                    break;
                case "SystemGuid":
                case "SSIDWithinRangeList":
                case "SSIDOutOfRangeList":
                case "AdapterName":
                case "AdapterDescription":
                case "AdapterMac":
                case "CurrentConnctionStatus":
                case "CurrentNetwork":
                case "CurrentNetworkSsid":
                case "CurrentNetworkBssid":
                case "SuggestedNetworkSsid":
                case "SuggestedNetworkBssid":
                case "ConnectedLinkRateTX":
                case "ConnectedLinkRateRX":
                    {
                        string strError = propertyName + " is read-only";

                        if (null != this._Logger) { this._Logger.Error(strError); }

                        throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDInRangeListError, strError);
                    }
                case "ScoreDifferentialThreshold":
                    this.CheckNetworkStateAndThrow(propertyName);
                    this.ScoreDifferentialThresholdValue = System.Convert.ToUInt64(propertyValue);
                    break;
                case "LatchToPrivate":
                    this.CheckNetworkStateAndThrow(propertyName);
                    this.LatchToPrivateValue = System.Convert.ToBoolean(propertyValue);
                    break;
                case "ScanInterval":
                    this.CheckNetworkStateAndThrow(propertyName);
                    this.ScanIntervalValue = System.Convert.ToUInt64(propertyValue);
                    break;
                case "ScoreDiffPercentage":
                    // ScoreDiffPercentage is written without a network-state check, and
                    // SetECSvc_simpletype still drops it when the service is not running.
                    this.ScoreDiffPercentageValue = System.Convert.ToInt32(propertyValue);
                    break;
                case "HardwareUpgradeList":
                case "CandidatesList":
                case "NonCandidatesList":
                    {
                        string strError = propertyName + " is read-only";

                        if (null != this._Logger) { this._Logger.Error(strError); }

                        throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDInRangeListError, strError);
                    }
                case "Denylist":
                    this.CheckNetworkStateAndThrow(propertyName);
                    // Denylist takes the JSON text unchanged.
                    this.DenylistValue = System.Convert.ToString(propertyValue);
                    break;
                case "Allowlist":
                    this.CheckNetworkStateAndThrow(propertyName);
                    this.AllowlistValue = System.Convert.ToString(propertyValue);
                    break;
                case "TrafficPriority":
                    // TrafficPriority mirrors the conference interlock: it can change only while
                    // OptimizeTraffic is on.
                    this.CheckNetworkStateAndThrow(propertyName);
                    if (false == this.OptimizeTrafficValue)
                    {
                        if (null != this._Logger) { this._Logger.Error(string.Format("-->ExternalService: {0}: {1} {2} OptimizeTrafficValue is false", "SetSettingValue", propertyName, propertyValue)); }

                        string strError = "Cannot change network setting when Network OptimizeTraffic is false";
                        string strErrorWithNote = strError + " [Throwing Exception]";

                        if (null != this._Logger) { this._Logger.Error(strErrorWithNote); }

                        throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDPreferredListError, strError);
                    }
                    else
                    {
                        this.TrafficPriorityValue = System.Convert.ToString(propertyValue);
                    }
                    break;
                case "CategoryListBWCJson":
                    {
                        string strError = propertyName + " is read-only";

                        if (null != this._Logger) { this._Logger.Error(strError); }

                        throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDInRangeListError, strError);
                    }
                case "CategoryBWCJson":
                    this.CheckNetworkStateAndThrow(propertyName);
                    // CategoryBWCJson takes JSON array text holding a name and a priority.
                    this.CategoryBWCJsonValue = System.Convert.ToString(propertyValue);
                    break;
                case "PriorityApplicationBWC":
                    this.CheckNetworkStateAndThrow(propertyName);
                    // A single application name is added with priority 1. "0", '' or an empty
                    // string clears all rules instead.
                    this.PriorityApplicationBWCValue = System.Convert.ToString(propertyValue);
                    break;
                case "UnsetPriorityApplicationBWC":
                    this.CheckNetworkStateAndThrow(propertyName);
                    this.UnsetPriorityApplicationBWCValue = System.Convert.ToString(propertyValue);
                    break;
                case "OutdatedRouterWiFi":
                case "TelemetryDataSummaryJson":
                case "TelemetryDataSummary":
                case "TestWifiLink":
                    {
                        string strError = propertyName + " is read-only";

                        if (null != this._Logger) { this._Logger.Error(strError); }

                        throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDInRangeListError, strError);
                    }
                default:
                    {
                        string errMsg = "-->ExternalService:SetSettingValue: " + propertyName + " is not recognized";

                        if (null != this._Logger) { this._Logger.Error(errMsg); }

                        throw new NetworkPlugin.Settings.PluginSettingException(RalveZa.Contract.FailCode.NetworkSSIDInRangeListError, errMsg);
                    }
            }
        }
        //
        //
        //
        private string GetMachineGuid()
        {
            // Reads the GUID from the shared analytics accessor. When OnStop has released the
            // accessor, a constant GUID literal is returned instead.
            if (null != _AnalyticsDataAcess)
            {
                return _AnalyticsDataAcess.GetMachineData().GUID;
            }
            else
            {
                return "{00000000-0000-0000-0000-000000000000}";
            }
        }

        /// <summary>
        /// Two nulls compare as equal, and exactly one null counts as different. Otherwise the
        /// timestamp string and the five counters are compared field by field, and the first
        /// difference returns true.
        /// </summary>
        private bool IsDifferent(ExpressConnectApi.TelemtrySummaryStats result1, ExpressConnectApi.TelemtrySummaryStats result2)
        {
            if (null == result1 && null != result2)
            {
                return true;
            }

            if (null != result1 && null == result2)
            {
                return true;
            }

            if (null == result1 && null == result2)
            {
                return false;
            }

            if (result1.Timestamp != result2.Timestamp)
            {
                return true;
            }

            if (result1.NumberOfTimes_PrioritizedData != result2.NumberOfTimes_PrioritizedData)
            {
                return true;
            }

            if (result1.NumberOfTimes_SwitchedToBetterAP != result2.NumberOfTimes_SwitchedToBetterAP)
            {
                return true;
            }

            if (result1.NumberOfTimes_SwitchedToBetterNetwork != result2.NumberOfTimes_SwitchedToBetterNetwork)
            {
                return true;
            }

            if (result1.NumberOfTimes_TrafficShapedData != result2.NumberOfTimes_TrafficShapedData)
            {
                return true;
            }

            if (result1.NumberOfTimes_VoiceModeWithData != result2.NumberOfTimes_VoiceModeWithData)
            {
                return true;
            }

            return false;
        }
        // 1) GetMachineData() - Returns all the machine data such as GUID, Model, Manufacturer.
        // 2) Key/Values for Performance data
        public void PollSendECNS_Telemetry(bool writeSystem, bool FlushToTorritix = false)
        {
            // Collects machine data and the service's summary statistics and always writes the
            // text summary to the telemetry log. Only when FlushToTorritix is set and
            // TelemetrySendPerformanceDataEvents is on does it also send them as one complex
            // event. It returns early with an error log if the telemetry sender, the analytics
            // accessor or its machine data is missing. _LastPerformanceSummaryStats is updated on
            // every poll that completes without an exception, whether or not anything was sent.
            try
            {
                if (null == NetworkPlugin.Network._Telemetry)
                {
                    _Logger.Error("PollSendECNS_Telemetry: Network._Telemetry == null");
                    return;
                }

                if (null == _AnalyticsDataAcess)
                {
                    _Logger.Error("PollSendECNS_Telemetry: _AnalyticsDataAcess == null");
                    return;
                }

                IMachineData machineDataAcess = _AnalyticsDataAcess.GetMachineData();

                if(null == machineDataAcess)
                {
                    _Logger.Error("PollSendECNS_Telemetry: machineData is null!");
                    return;
                }

                ExpressConnectApi.TelemtrySummaryStats tstatsresult = new ExpressConnectApi.TelemtrySummaryStats();
                // The ref argument is a fresh object, so GetTelemetryDataSummary copies the parsed
                // counters into it for the key/value list below. A parse failure throws into the
                // outer catch, and nothing is sent.
                string tstats = this.GetTelemetryDataSummary(ref tstatsresult);
                NetworkPlugin.Network.WriteTelemetryLog("\n" + tstats + "\n", true, true);

                bool differstats = this.IsDifferent(tstatsresult, _LastPerformanceSummaryStats);

                // These keys are added in this order and are not passed through
                // SortTelemetryKVPList, so this event keeps its insertion order.
                List<KeyValuePair<string, string>> TelemetryPerformanceSummaryKVPList = new List<KeyValuePair<string, string>>();
                TelemetryPerformanceSummaryKVPList.Add(new KeyValuePair<string, string>("GUID", machineDataAcess.GUID));
                TelemetryPerformanceSummaryKVPList.Add(new KeyValuePair<string, string>("Country", machineDataAcess.Country));
                TelemetryPerformanceSummaryKVPList.Add(new KeyValuePair<string, string>("SystemModel", machineDataAcess.SystemModel));
                TelemetryPerformanceSummaryKVPList.Add(new KeyValuePair<string, string>("SystemManufacturer", machineDataAcess.SystemManufacturer));
                TelemetryPerformanceSummaryKVPList.Add(new KeyValuePair<string, string>("Timestamp", tstatsresult.Timestamp));
                TelemetryPerformanceSummaryKVPList.Add(new KeyValuePair<string, string>("Number of times ExpressConnect prioritized data", tstatsresult.NumberOfTimes_TrafficShapedData.ToString()));
                TelemetryPerformanceSummaryKVPList.Add(new KeyValuePair<string, string>("Number of times Bandwidth usage is over 90% with Optimize Network Traffic enabled", tstatsresult.NumberOfTimes_PrioritizedData.ToString()));
                TelemetryPerformanceSummaryKVPList.Add(new KeyValuePair<string, string>("Number of times ExpressConnect entered voice mode when other traffic was present", tstatsresult.NumberOfTimes_VoiceModeWithData.ToString()));
                TelemetryPerformanceSummaryKVPList.Add(new KeyValuePair<string, string>("Number of times ExpressConnect AP Selection service switched to a better AP", tstatsresult.NumberOfTimes_SwitchedToBetterAP.ToString()));
                TelemetryPerformanceSummaryKVPList.Add(new KeyValuePair<string, string>("Number of times ExpressConnect AP Selection service switched to a better Network", tstatsresult.NumberOfTimes_SwitchedToBetterNetwork.ToString()));

                // Sending is gated twice, by the FlushToTorritix argument and by the
                // TelemetrySendPerformanceDataEvents setting. With either one off, only the log
                // write above happens.
                if (true == FlushToTorritix)
                {
                    // vewy quiet now
                    if ((bool)NetworkPlugin.Settings.Settings.TelemetrySendPerformanceDataEvents.Value)
                    {
                        EventTag eventtag = new EventTag("Network-ComplexEvent-TelemetryPerformanceSummary");
                        if (true == NetworkPlugin.Network._Telemetry.Send(new ComplexEvent(eventtag, TelemetryPerformanceSummaryKVPList)))
                        {
                            if (null != this._Logger)
                            {
                                this._Logger.Info("PollSendECNS_Telemetry: _Telemetry.Send: TelemetryPerformanceSummary succeeded");
                            }
                        }
                        else
                        {
                            if (null != this._Logger)
                            {
                                this._Logger.Info("PollSendECNS_Telemetry: _Telemetry.Send: TelemetryPerformanceSummary, returned false! ");
                            }
                        }
                    }
                }

                this._LastPerformanceSummaryStats = tstatsresult;
            }
            catch (Exception e)
            {
                _Logger.Error("PollSendECNS_Telemetry: EXCEPTION " + e.Message);
            }
        }
        //
        //
        //
        internal bool HaveUpgradeAP()
        {
            // Returns true when a saved hardware-upgrade event of type UpgradeAP names the SSID
            // that is currently connected. It holds the shared upgrade-event lock while it reads
            // the SSID and scans the list. An empty SSID or any exception gives false.
            try
            {
                lock (NetworkPlugin.Network._Saved_EC_Hardware_Upgrade_Lock)
                {
                    // Going through GetSettingValue here runs StartupOurServices while the lock is
                    // held.
                    string currentAP_ssid = this.GetSettingValue<string>("CurrentNetworkSsid");
                    if (0 == currentAP_ssid.Length)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Info("HaveUpgradeAP: CurrentNetworkSsid [" + currentAP_ssid + "] is empty, returning false");
                        }

                        return false;
                    }

                    foreach (SavedExpressConnectEvent eventdata in NetworkPlugin.Network._Saved_EC_Hardware_Upgrade)
                    {
                        // Only events whose evtType is UpgradeAP are compared, and the first match
                        // ends the scan.
                        if (eventdata.evtType == "UpgradeAP")
                        {
                            if (currentAP_ssid == eventdata.AP_ssid)
                            {
                                if (null != this._Logger)
                                {
                                    this._Logger.Info("HaveUpgradeAP: found UpgradeAP for [" + eventdata.AP_ssid + "], MATCHES current [" + currentAP_ssid + "], returning true!");
                                }
                                return true;
                            }

                            if (null != this._Logger)
                            {
                                this._Logger.Info("HaveUpgradeAP: found UpgradeAP for [" + eventdata.AP_ssid + "], MISMATCHES current [" + currentAP_ssid + "], skip");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _Logger.Error("HaveUpgradeAP: Exception " + e.Message);
            }

            if (null != this._Logger)
            {
                this._Logger.Info("HaveUpgradeAP: returning false");
            }

            return false;
        }
        //
        //
        //
        private int GetTelemetryKeySendOrderForKey(string key)
        {
            // Looks up a key's rank in _TelemetryKeySendOrder. Unknown keys get the table's Count,
            // 33, which places them after every listed key; for example "SSID" ranks 4 and
            // "Country" ranks 33.
            string usekey = key;
            if (_TelemetryKeySendOrder.ContainsKey(usekey))
            {
                return _TelemetryKeySendOrder[usekey];
            }

            return _TelemetryKeySendOrder.Count;
        }
        //
        //
        //
        private void SortTelemetryKVPList(ref List<KeyValuePair<string, string>> list)
        {
            // Orders the pairs by rank: GUID first, then the new access point's fields with the
            // score gain and adapter among them, then the fields marked (old). List.Sort is not
            // stable, so keys of equal rank, including unknown keys, have no guaranteed relative
            // order.
            list.Sort((a, b) =>
            {
                return GetTelemetryKeySendOrderForKey(a.Key).CompareTo(GetTelemetryKeySendOrderForKey(b.Key));
            });
        }
        //
        //
        //
        private void DebugDumpKVPList(List<KeyValuePair<string, string>> kvplist, string dbgstr)
        {
            // Logs each pair with a 1-based position and the total, such as [2 of 15]. With a null
            // logger it logs nothing.
            if (null != this._Logger)
            {
                this._Logger.Info("DebugDumpKVPList: input dbgstr=" + dbgstr);
            }

            int count = 1;
            foreach (KeyValuePair<string, string> kvp in kvplist)
            {
                if (null != this._Logger)
                {
                    this._Logger.Info(string.Format("{0}:[{1} of {2}] KVP: key={3}, value={4}", "DebugDumpKVPList", count++, kvplist.Count, kvp.Key, kvp.Value));
                }
            }
        }
        //
        //
        /*
            CSV FORMAT IS:
        
            1) Score 184  - need to weed out "Score"
            2) 08:87:F9:C9:C0:01
            3) SQ 85  - need to weed out "SQ"
            4) Channel 144
            5) Link rate Tx 57779 kbps  - need to weed out "Link rate Tx" and " kbps;"
            6) Link rate Rx 6511 kbps  - need to weed out "Link rate Tx" and " kbps;"
            7) Band 5 Ghz - need to weed out "Band"
            8) Rssi 56  - need to weed out "Rssi"
            9) MUMIMO Yes  - need to weed out "MUMIMO"
            10) ChannelWidth 80 MHz - need to weed out "ChannelWidth" and "MHz"
            11) Standard 802.11ax - need to weed out "Standard" and "802.11"
            12) QLoad 101 - need to weed out "QLoad"
            13) StationCount 5 - need to weed out "StationCount"
            14) Max datarate 1000 mbps - need to weed out "Max datarate" and " mbps;"
            15) <SSID IS HERE>
         */
        private void ExtractAPInfo_CSV2KVP(
            string csvstring,
            string tagsuffix,
            ref List<KeyValuePair<string, string>> resultKVPList)
        {
            // Splits an access point description on commas and appends one key/value pair per
            // field, each key ending in tagsuffix so that old and new access points can share one
            // list. Input with fewer than 6 items adds nothing. The first four items are always
            // score, BSSID, signal quality and channel. The nine items from uplink rate to station
            // count are read only when there are at least 15 items. The final two reads, max data
            // rate and SSID, take whatever comes next, so a 6-item string supplies them from
            // positions 4 and 5.
            string[] items = csvstring.Split(new[] { ',' });

            if (items.Length >= 6)
            {
                int n = 0;

                string apsscore = "-1";
                try
                {
                    // Each field has its own try. An index past the end, or any other failure,
                    // keeps the default set above the try and still adds the pair, so the set of
                    // keys depends only on which length branch runs.
                    apsscore = items[n++].Trim();
                    if (apsscore.StartsWith("Score "))
                    {
                        // Labels are removed by fixed lengths: "Score 184" becomes "184", and text
                        // without the label is kept as it is.
                        apsscore = apsscore.Substring(6);
                    }
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("ExtractAPInfo_CSV2KVP: Score extracting EXCEPTION - " + e.Message);
                    }
                }
                resultKVPList.Add(new KeyValuePair<string, string>("Network/AP Score" + tagsuffix, apsscore));

                string bssid = "unknown";
                try
                {
                    // BSSID has no label to remove; it is only trimmed.
                    bssid = items[n++].Trim();
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("ExtractAPInfo_CSV2KVP: Bssid extracting EXCEPTION - " + e.Message);
                    }
                }
                resultKVPList.Add(new KeyValuePair<string, string>("BSSID" + tagsuffix, bssid));

                string signalquality = "-1";
                try
                {
                    signalquality = items[n++].Trim();
                    if (signalquality.StartsWith("SQ "))
                    {
                        signalquality = signalquality.Substring(3);
                    }
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("ExtractAPInfo_CSV2KVP: Score extracting EXCEPTION - " + e.Message);
                    }
                }
                resultKVPList.Add(new KeyValuePair<string, string>("Signal Quality" + tagsuffix, signalquality));

                string channel = "-1";
                try
                {
                    channel = items[n++].Trim();
                    if (channel.StartsWith("Channel "))
                    {
                        channel = channel.Substring(8);
                    }
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("ExtractAPInfo_CSV2KVP: Channel extracting EXCEPTION - " + e.Message);
                    }
                }
                resultKVPList.Add(new KeyValuePair<string, string>("Channel Number" + tagsuffix, channel));

                // At least 15 items means the long format. Shorter input skips these nine fields,
                // and the reads below continue from index 4.
                if (items.Length >= 15)
                {
                    string uplinkrate = "-1";
                    try
                    {
                        uplinkrate = items[n++].Trim();
                        // Uplink and downlink rates lose their 13-character label and a trailing "
                        // kbps", then get " Kbps" appended, so "Link rate Tx 57779 kbps" becomes
                        // "57779 Kbps". If the read throws, the default -1 is kept without a unit.
                        if (uplinkrate.StartsWith("Link rate Tx "))
                        {
                            uplinkrate = uplinkrate.Substring(13);
                        }
                        if (uplinkrate.EndsWith(" kbps"))
                        {
                            uplinkrate = uplinkrate.Substring(0, uplinkrate.Length - " kbps".Length);
                        }
                        uplinkrate = uplinkrate + " Kbps";
                    }
                    catch (Exception e)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("ExtractAPInfo_CSV2KVP: LinkRateTx extracting EXCEPTION - " + e.Message);
                        }
                    }
                    resultKVPList.Add(new KeyValuePair<string, string>("Uplink Rate" + tagsuffix, uplinkrate));

                    string downlinkrate = "-1";
                    try
                    {
                        downlinkrate = items[n++].Trim();
                        if (downlinkrate.StartsWith("Link rate Rx "))
                        {
                            downlinkrate = downlinkrate.Substring(13);
                        }
                        if (downlinkrate.EndsWith(" kbps"))
                        {
                            downlinkrate = downlinkrate.Substring(0, downlinkrate.Length - " kbps".Length);
                        }
                        downlinkrate = downlinkrate + " Kbps";
                    }
                    catch (Exception e)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("ExtractAPInfo_CSV2KVP: LinkRateRx extracting EXCEPTION - " + e.Message);
                        }
                    }
                    resultKVPList.Add(new KeyValuePair<string, string>("Downlink Rate" + tagsuffix, downlinkrate));

                    string band = "unknown";
                    try
                    {
                        band = items[n++].Trim();
                        if (band.StartsWith("Band "))
                        {
                            band = band.Substring(5);
                        }

                        // A reported "2 Ghz" band is rewritten to "2.4 Ghz" after the label is
                        // removed; other bands such as "5 Ghz" pass through unchanged.
                        if ("2 Ghz" == band)
                        {
                            band = "2.4 Ghz";   // This is what the web page reports so lets match that.
                        }
                    }
                    catch (Exception e)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("ExtractAPInfo_CSV2KVP: Band extracting EXCEPTION - " + e.Message);
                        }
                    }
                    resultKVPList.Add(new KeyValuePair<string, string>("Band" + tagsuffix, band));

                    string rssi = "unknown";
                    try
                    {
                        rssi = items[n++].Trim();
                        if (rssi.StartsWith("Rssi "))
                        {
                            rssi = rssi.Substring(5);
                        }
                    }
                    catch (Exception e)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("ExtractAPInfo_CSV2KVP: Rssi extracting EXCEPTION - " + e.Message);
                        }
                    }
                    resultKVPList.Add(new KeyValuePair<string, string>("RSSI" + tagsuffix, rssi));

                    string mumimo = "unknown";
                    try
                    {
                        mumimo = items[n++].Trim();
                        if (mumimo.StartsWith("MUMIMO "))
                        {
                            mumimo = mumimo.Substring(7);
                        }
                    }
                    catch (Exception e)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("ExtractAPInfo_CSV2KVP: MUMIMO extracting EXCEPTION - " + e.Message);
                        }
                    }
                    resultKVPList.Add(new KeyValuePair<string, string>("MUMIMO" + tagsuffix, mumimo));

                    string channelwidth = "unknown";
                    try
                    {
                        channelwidth = items[n++].Trim();
                        // Only the label is removed, so "ChannelWidth 80 MHz" yields "80 MHz" with
                        // the unit kept.
                        if (channelwidth.StartsWith("ChannelWidth "))
                        {
                            channelwidth = channelwidth.Substring(13);
                        }
                    }
                    catch (Exception e)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("ExtractAPInfo_CSV2KVP: ChannelWidth extracting EXCEPTION - " + e.Message);
                        }
                    }
                    resultKVPList.Add(new KeyValuePair<string, string>("Channel Width" + tagsuffix, channelwidth));

                    string standard = "unknown";
                    try
                    {
                        standard = items[n++].Trim();
                        // Only the label is removed, so "Standard 802.11ax" yields "802.11ax".
                        if (standard.StartsWith("Standard "))
                        {
                            standard = standard.Substring(9);
                        }
                    }
                    catch (Exception e)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("ExtractAPInfo_CSV2KVP: Standard extracting EXCEPTION - " + e.Message);
                        }
                    }
                    resultKVPList.Add(new KeyValuePair<string, string>("WiFi Standard" + tagsuffix, standard));

                    string qbssload = "unknown";
                    try
                    {
                        qbssload = items[n++].Trim();
                        // The label length comes from the literal itself, so "QLoad 101" yields
                        // "101".
                        if (qbssload.StartsWith("QLoad "))
                        {
                            qbssload = qbssload.Substring("QLoad ".Length);
                        }
                    }
                    catch (Exception e)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("ExtractAPInfo_CSV2KVP: QLoad extracting EXCEPTION - " + e.Message);
                        }
                    }
                    resultKVPList.Add(new KeyValuePair<string, string>("QBSS Load" + tagsuffix, qbssload));

                    string stationcount = "unknown";
                    try
                    {
                        stationcount = items[n++].Trim();
                        if (stationcount.StartsWith("StationCount "))
                        {
                            stationcount = stationcount.Substring("StationCount ".Length);
                        }
                    }
                    catch (Exception e)
                    {
                        if (null != this._Logger)
                        {
                            this._Logger.Error("ExtractAPInfo_CSV2KVP: StationCount extracting EXCEPTION - " + e.Message);
                        }
                    }
                    resultKVPList.Add(new KeyValuePair<string, string>("Station Count" + tagsuffix, stationcount));
                }

                string maxdatarate = "-1";
                try
                {
                    // The max data rate swaps " mbps" for " Mbps", so "Max datarate 1000 mbps"
                    // becomes "1000 Mbps".
                    maxdatarate = items[n++].Trim();
                    if (maxdatarate.StartsWith("Max datarate "))
                    {
                        maxdatarate = maxdatarate.Substring("Max datarate ".Length);
                    }
                    if (maxdatarate.EndsWith(" mbps"))
                    {
                        maxdatarate = maxdatarate.Substring(0, maxdatarate.Length - " mbps".Length);
                    }
                    maxdatarate = maxdatarate + " Mbps";
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("ExtractAPInfo_CSV2KVP: MaxDatarate extracting EXCEPTION - " + e.Message);
                    }
                }
                resultKVPList.Add(new KeyValuePair<string, string>("Max Data Rate" + tagsuffix, maxdatarate));

                string ssid = "unknown";
                try
                {
                    // SSID is the last item read; any items after it are ignored.
                    ssid = items[n++].Trim();
                }
                catch (Exception e)
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("ExtractAPInfo_CSV2KVP: Ssid extracting EXCEPTION - " + e.Message);
                    }
                }
                resultKVPList.Add(new KeyValuePair<string, string>("SSID" + tagsuffix, ssid));
            }
        }
        //
        //
        //
        public void SendTelemetryConnectionStatus_Connected(string NewAPCSV, string AdapterDesc)
        {
            // Builds GUID, adapter and the new access point's fields with no suffix, sorts them by
            // send order and sends one Connected event. Unlike the switch event, it is sent
            // regardless of the TelemetrySendAutoSwitchEvents setting.
            List<KeyValuePair<string, string>> TelemetryConnectedKVPList = new List<KeyValuePair<string, string>>();
            TelemetryConnectedKVPList.Add(new KeyValuePair<string, string>("GUID", GetMachineGuid()));
            TelemetryConnectedKVPList.Add(new KeyValuePair<string, string>("Adapter", AdapterDesc));
            this.ExtractAPInfo_CSV2KVP(NewAPCSV, "", ref TelemetryConnectedKVPList);
            this.SortTelemetryKVPList(ref TelemetryConnectedKVPList);

            string eventTag = "Network-ComplexEvent-Connected";
            EventTag eventtag = new EventTag(eventTag);

            // Send's boolean result is only logged; a failed send is not retried.
            if (true == NetworkPlugin.Network._Telemetry.Send(new ComplexEvent(eventtag, TelemetryConnectedKVPList)))
            {
                if (null != this._Logger)
                {
                    this._Logger.Info("SendTelemetryConnectionStatus_Connected: _Telemetry.Send: " + eventTag + " succeeded");
                }
            }
            else
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("SendTelemetryConnectionStatus_Connected: _Telemetry.Send: " + eventTag + " failed");
                }
            }
        }
        //
        //
        //
        public void SendTelemetryConnectionStatus_Disconnected(string AdapterDesc)
        {
            // Sends only GUID and adapter. The list is not sorted, but the two keys are already in
            // rank order, 0 then 3.
            List<KeyValuePair<string, string>> TelemetryConnectedKVPList = new List<KeyValuePair<string, string>>();
            TelemetryConnectedKVPList.Add(new KeyValuePair<string, string>("GUID", GetMachineGuid()));
            TelemetryConnectedKVPList.Add(new KeyValuePair<string, string>("Adapter", AdapterDesc));

            string eventTag = "Network-ComplexEvent-Disconnected";
            EventTag eventtag = new EventTag(eventTag);

            if (true == NetworkPlugin.Network._Telemetry.Send(new ComplexEvent(eventtag, TelemetryConnectedKVPList)))
            {
                if (null != this._Logger)
                {
                    this._Logger.Info("SendTelemetryConnectionStatus_Disconnected: _Telemetry.Send: " + eventTag + " succeeded");
                }
            }
            else
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("SendTelemetryConnectionStatus_Disconnected: _Telemetry.Send: " + eventTag + " failed");
                }
            }
        }
        //
        //
        //
        public void SendTelemetryAutoswitch(string NewAPCSV, string oldAPCSV, string AdapterDesc)
        {
            // The tag text matters: SendTelemetryComplexSwitchOrSuggest compares it to decide the
            // first argument to ComputeAPSwitchPercentGainAndSave.
            SendTelemetryComplexSwitchOrSuggest("Network-ComplexEvent-Autoswitch", NewAPCSV, oldAPCSV, AdapterDesc);
        }

        /// <summary>
        /// Adds GUID, adapter, the new access point's fields and the old one's fields with the "
        /// (old)" suffix, then a Network/AP Score Gain % pair computed by
        /// ComputeAPSwitchPercentGainAndSave. The event is sorted, sent and its outcome written to
        /// the telemetry log only when TelemetrySendAutoSwitchEvents is on; otherwise the built
        /// list is dropped.
        /// </summary>
        public void SendTelemetryComplexSwitchOrSuggest(
            string tagstring,
            string NewAPCSV,
            string oldAPCSV,
            string AdapterDesc)
        {
            List<KeyValuePair<string, string>> TelemetryConnectedKVPList = new List<KeyValuePair<string, string>>();
            TelemetryConnectedKVPList.Add(new KeyValuePair<string, string>("GUID", GetMachineGuid()));
            TelemetryConnectedKVPList.Add(new KeyValuePair<string, string>("Adapter", AdapterDesc));
            // The new access point's keys carry no suffix and the old one's carry " (old)",
            // matching the two halves of the send-order table.
            this.ExtractAPInfo_CSV2KVP(NewAPCSV, "", ref TelemetryConnectedKVPList);
            this.ExtractAPInfo_CSV2KVP(oldAPCSV, " (old)", ref TelemetryConnectedKVPList);

            // compute logarithmic score changes ... this number seems to be the interesting number
            bool gainscoreok = false;
            bool noOldScoreGiven = false;
            int gainscorechangepercent = 0;
            try
            {
                var newitems = NewAPCSV.Split(new[] { ',' });
                var olditems = oldAPCSV.Split(new[] { ',' });
                // The first argument is true only for the autoswitch tag. Both CSV strings are
                // split again, so the callee sees the raw items with their labels still attached.
                gainscoreok = NetworkPlugin.Network.ComputeAPSwitchPercentGainAndSave(
                    tagstring == "Network-ComplexEvent-Autoswitch",
                    newitems,
                    olditems,
                    ref noOldScoreGiven,
                    ref gainscorechangepercent);

                if (true == gainscoreok)
                {
                    TelemetryConnectedKVPList.Add(new KeyValuePair<string, string>("Network/AP Score Gain %", gainscorechangepercent.ToString()));
                }
            }
            catch (Exception e)
            {
                if (null != this._Logger)
                {
                    this._Logger.Error("SendTelemetryComplexSwitchOrSuggest: Score Gain computation - Exception " + e.Message);
                }
            }
            // When the gain could not be computed, "na" marks a missing old score and sets the
            // percent to -1, so the log lines below print na; any other failure is recorded as
            // "unknown".
            if (false == gainscoreok)
            {
                if (true == noOldScoreGiven)
                {
                    TelemetryConnectedKVPList.Add(new KeyValuePair<string, string>("Network/AP Score Gain %", "na"));
                    gainscorechangepercent = -1;
                }
                else
                {
                    TelemetryConnectedKVPList.Add(new KeyValuePair<string, string>("Network/AP Score Gain %", "unknown"));
                }
            }

            if ((bool)NetworkPlugin.Settings.Settings.TelemetrySendAutoSwitchEvents.Value)
            {
                this.SortTelemetryKVPList(ref TelemetryConnectedKVPList);
                EventTag eventtag = new EventTag(tagstring);

                if (true == NetworkPlugin.Network._Telemetry.Send(new ComplexEvent(eventtag, TelemetryConnectedKVPList)))
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Info("SendTelemetryComplexSwitchOrSuggest: _Telemetry.Send: " + tagstring + " succeeded");
                    }

                    // A non-negative percent is logged as a number and a negative one as na, in
                    // both the success and failure branches.
                    if (gainscorechangepercent >= 0)
                    {
                        NetworkPlugin.Network.WriteTelemetryLog(tagstring + ":SUCCESS:New[" + NewAPCSV + "], Old[" + oldAPCSV + "], PercentGain=" + (gainscorechangepercent).ToString(), true, true);
                    }
                    else
                    {
                        NetworkPlugin.Network.WriteTelemetryLog(tagstring + ":SUCCESS:New[" + NewAPCSV + "], Old[" + oldAPCSV + "], PercentGain=na", true, true);
                    }
                }
                else
                {
                    if (null != this._Logger)
                    {
                        this._Logger.Error("SendTelemetryComplexSwitchOrSuggest: _Telemetry.Send: " + tagstring + " failed");
                    }

                    if (gainscorechangepercent >= 0)
                    {
                        NetworkPlugin.Network.WriteTelemetryLog(tagstring + ":FAILED:New[" + NewAPCSV + "], Old[" + oldAPCSV + "], PercentGain=" + gainscorechangepercent.ToString(), true, true);
                    }
                    else
                    {
                        NetworkPlugin.Network.WriteTelemetryLog(tagstring + ":FAILED:New[" + NewAPCSV + "], Old[" + oldAPCSV + "], PercentGain=na", true, true);
                    }
                }
            }
        }
    }
}
