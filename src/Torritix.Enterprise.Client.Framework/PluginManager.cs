/*
 * Keeps a static registry of agent plugins keyed by contract type and moves each one through
 * activation and deactivation according to its current PluginState. Initialize must run first. It
 * records the agent, registers the framework plugins the agent already holds as bootstrap plugins,
 * then loads and starts one plugin assembly per contract name from the plugin sources manager.
 * Activation and deactivation calls look the plugin up in the shared map, and activation also
 * stamps the plugin's last request time. A timer reads those stamps every five minutes to
 * deactivate idle plugins and to reset plugins reporting Inactive or ResetRequested.
 */
using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.PluginSource;
using LorveVan;
using RalveZa.Contract;
using RalveZa.Contract.Common;
using RalveZa.PluginSources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Security;

namespace Torritix.Enterprise.Client.Framework
{
    /// <summary>
    /// Carries a plugin's state before and after a change; WaitForState reads ValueTo from it to
    /// detect when a plugin reaches the state it waits for.
    /// </summary>
    internal class PluginStateChangedEventArgs : EventArgs
    {
        public PluginStateInfo ValueFrom { get; }
        public PluginStateInfo ValueTo { get; }

        /// <summary>
        /// Wraps each bare PluginState in a PluginStateInfo and delegates to the other constructor,
        /// so both constructors fill the same properties.
        /// </summary>
        [Obsolete("This constructor will be removed soon. Please use the other one taking PluginStateInfo values.")]
        public PluginStateChangedEventArgs(PluginState valueFrom, PluginState valueTo)
          : this(new PluginStateInfo(valueFrom), new PluginStateInfo(valueTo))
        {
        }

        public PluginStateChangedEventArgs(PluginStateInfo valueFrom, PluginStateInfo valueTo)
        {
            this.ValueFrom = valueFrom;
            this.ValueTo = valueTo;
        }
    }

    internal static class PluginManager
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PluginManager));

        /// <summary>
        /// Each plugin callback run through Execute or WaitForState is limited to thirty seconds;
        /// the callback is not cancelled when the limit passes, only no longer waited on.
        /// </summary>
        private static readonly TimeSpan ON_START_TIMEOUT = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan ON_ACTIVATE_TIMEOUT = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan ON_STOP_TIMEOUT = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan ON_DEACTIVATE_TIMEOUT = TimeSpan.FromSeconds(30);
        /// <summary>
        /// An Active plugin whose last activation request is older than ten minutes is deactivated
        /// by the timer callback.
        /// </summary>
        private static readonly TimeSpan PLUGIN_INACTIVATE_THRESHOLD = new TimeSpan(0, 10, 0);
        private static readonly TimeSpan UPDATE_PLUGIN_STATE_INTERVAL = new TimeSpan(0, 5, 0);

        /// <summary>
        /// Holds every registered plugin, both bootstrap and loaded, keyed by contract type;
        /// Dictionary.Add throws if two plugins register the same contract type, which aborts
        /// Initialize.
        /// </summary>
        private static readonly Dictionary<Type, PluginInfo> _ContractTypePluginInfoMap = new Dictionary<Type, PluginInfo>();
        /// <summary>
        /// Preserves the discovery order of bootstrap contract types so ActivatePlugins activates
        /// them in that order, before the loaded plugins.
        /// </summary>
        private static readonly List<Type> _BootstrapPluginList = new List<Type>();

#pragma warning disable IDE0069 // Disposable fields should be disposed - this disposable static never needs disposing
        /// <summary>
        /// Created when the type is first used. It first fires five minutes later, then every five
        /// minutes, even before Initialize has run; an empty map just makes the callback do
        /// nothing.
        /// </summary>
        private static readonly Timer _UpdatePluginStateTimer = new Timer(
            new TimerCallback(UpdatePluginStateTimer_Elapsed),
            null,
            UPDATE_PLUGIN_STATE_INTERVAL,
            UPDATE_PLUGIN_STATE_INTERVAL
            );
#pragma warning restore IDE0069 // Disposable fields should be disposed
#pragma warning disable IDE1006 // Naming Styles
        private static IAgent _Agent = null;
#pragma warning restore IDE1006 // Naming Styles
        private static IPluginSourcesManager _PluginSourcesManager = null;

        internal static event EventHandler OnPluginManagerInitialized;

        internal static bool Initialized { get; private set; }

        /// <summary>
        /// Stops the periodic state check by disposing the timer; nothing else is released.
        /// </summary>
        public static void Close()
        {
            _UpdatePluginStateTimer.Dispose();
        }

        /// <summary>
        /// Initialized is set only after both registration steps return, so an exception from
        /// LoadPlugins (for example, duplicate matches) leaves it false. Calls after a successful
        /// run do nothing. Subscribers receive the agent as sender and null event args.
        /// </summary>
        public static void Initialize(IAgent agent)
        {
            if (!Initialized)
            {
                _Agent = agent;
                // The sources manager is created once and kept across calls, while the agent is
                // replaced by each call that gets this far.
                if (_PluginSourcesManager == null)
                {
                    _PluginSourcesManager = new PluginSourcesManager();
                }

                AddBootstrapPlugins();
                LoadPlugins();

                Initialized = true;

                OnPluginManagerInitialized?.Invoke(agent, null);
            }
        }

        /// <summary>
        /// Same as TryActivatePlugin but throws the InvalidPluginStateException the private
        /// overload produced instead of returning false.
        /// </summary>
        public static IManagedPlugin ActivatePlugin(Type contractType)
        {
            if (!TryActivatePlugin(contractType, out var managedPlugin, out var exception))
                throw exception;

            return managedPlugin;
        }

        /// <summary>
        /// Discards the state exception and reports failure as false, but an unknown contract type
        /// or a call before Initialize still throws.
        /// </summary>
        public static bool TryActivatePlugin(Type contractType, out IManagedPlugin managedPlugin)
        {
            return TryActivatePlugin(contractType, out managedPlugin, out var exception);
        }

        /// <summary>
        /// Same as TryDeactivatePlugin but throws the produced state exception on failure.
        /// </summary>
        public static IManagedPlugin DeactivatePlugin(Type contractType)
        {
            if (!TryDeactivatePlugin(contractType, out var managedPlugin, out var exception))
                throw exception;

            return managedPlugin;
        }

        public static bool TryDeactivatePlugin(Type contractType, out IManagedPlugin managedPlugin)
        {
            return TryDeactivatePlugin(contractType, out managedPlugin, out var exception);
        }

        /// <summary>
        /// Activates bootstrap plugins first, then every contract name the sources manager lists.
        /// Failures and exceptions are logged per plugin and do not stop the loop.
        /// </summary>
        public static void ActivatePlugins()
        {
            VerifyInitialized();

            // The counter advances only on success, so "n of m" in the log counts successful
            // activations. For example, with three plugins where the second fails, the log shows 1
            // of 3 and then 2 of 3.
            var activatedPluginCount = 1;
            var pluginCount = _BootstrapPluginList.Count;
            foreach (Type contractType in _BootstrapPluginList)
            {
                try
                {
                    if (TryActivatePlugin(contractType, out var managedPlugin))
                    {
                        _Logger.Info($"Activated {contractType.Name}; {activatedPluginCount++} of {pluginCount}");
                    }
                    else
                    {
                        _Logger.Warn($"{nameof(ActivatePlugins)}: activation of bootstrap plugin for {contractType.Name} contract failed.");
                    }
                }
                catch (Exception ex)
                {
                    _Logger.Error($"{nameof(ActivatePlugins)}: activation of bootstrap plugin for {contractType.Name} contract failed.", ex);
                }
            }

            var pluginsContractNames = _PluginSourcesManager.GetPlugins().ToList();
            activatedPluginCount = 1;
            pluginCount = pluginsContractNames.Count;
            foreach (var contractName in pluginsContractNames)
            {
                // Names without a registered contract type are skipped silently. A name whose
                // assembly was not found during loading still has a contract type but no map
                // entry, so TryActivatePlugin throws and the catch below logs it.
                var contractType = ContractManager.GetContract(contractName);
                if (contractType != null)
                {
                    try
                    {
                        if (TryActivatePlugin(contractType, out var managedPlugin))
                        {
                            _Logger.Info($"Activated {contractName}; {activatedPluginCount++} of {pluginCount}");
                        }
                        else
                        {
                            _Logger.Warn($"{nameof(ActivatePlugins)}: activation of plugin for {contractName} contract failed.");
                        }
                    }
                    catch (Exception ex)
                    {
                        _Logger.Error($"{nameof(ActivatePlugins)}: activation of plugin for {contractName} contract failed.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the action from the plugin's current state. Ready and failed states are
        /// activated, Inactive and ResetRequested are deactivated first, and in-flight transitions
        /// are awaited. States already serving requests succeed immediately, and the rest fail with
        /// a state exception.
        /// </summary>
        private static bool TryActivatePlugin(Type contractType, out IManagedPlugin managedPlugin, out Exception exception)
        {
            VerifyInitialized();

            if (!_ContractTypePluginInfoMap.TryGetValue(contractType, out PluginInfo pluginInfo))
            {
                throw new ArgumentException(string.Format("Plugin with contract type {0} does not exist", contractType));
            }

            managedPlugin = pluginInfo.ManagedPlugin;
            // Refreshes the idle clock that the timer compares against the ten-minute threshold,
            // even when activation then fails.
            pluginInfo.LastRequestTimestamp = DateTime.UtcNow;

            switch (pluginInfo.ManagedPlugin.PluginStateInfo.State)
            {
                case PluginState.Ready:
                case PluginState.Failed:
                case PluginState.FailedOnActivate:
                    // OnActivatePlugin may throw or hang. A throw still counts as finished, so
                    // success is judged only by the state the plugin ends in. A timeout overwrites
                    // the state with IgnoredOnActivate, which then fails the check below.
                    if (!Execute(() => pluginInfo.ManagedPlugin.OnActivatePlugin(), ON_ACTIVATE_TIMEOUT))
                    {
                        pluginInfo.ManagedPlugin.PluginStateInfo = PluginStateInfo.IgnoredOnActivate;
                        _Logger.Warn($"LoadPlugins: OnActivate execution for {pluginInfo.ContractName}"
                            + " contract is timed out");
                    }
                    var currentState = pluginInfo.ManagedPlugin.PluginStateInfo;
                    // Only Active, Busy or Loading after activation count as success; any other
                    // resulting state, including SoftDependencyFailure, is reported through the
                    // exception.
                    if ((currentState.State == PluginState.Active) || (currentState.State == PluginState.Busy)
                        || (currentState.State == PluginState.Loading))
                    {
                        goto case PluginState.Active;
                    }

                    exception = InvalidPluginStateException.Create(currentState);
                    return false;

                case PluginState.Inactive:
                case PluginState.ResetRequested:
                    // Deactivation runs without a time limit before falling into the activation
                    // path.
                    pluginInfo.ManagedPlugin.OnDeactivatePlugin();
                    goto case PluginState.Ready;

                case PluginState.Blocked:
                case PluginState.HardDependencyFailure:
                case PluginState.Releasing:
                case PluginState.Unloading:
                case PluginState.Unknown:
                case PluginState.IgnoredOnPreload:
                case PluginState.IgnoredOnStart:
                case PluginState.IgnoredOnActivate:
                case PluginState.IgnoredOnDeactivate:
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                case PluginState.Activating:
                    // Blocks the caller until the plugin raises a change to Active or thirty
                    // seconds pass.
                    if (!WaitForState(pluginInfo.ManagedPlugin, PluginState.Active, ON_ACTIVATE_TIMEOUT))
                    {
                        exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                        return false;
                    }
                    goto case PluginState.Active;

                case PluginState.Deactivating:
                    // Waits for an in-progress deactivation to finish, then activates again
                    // through the Ready path.
                    if (!WaitForState(pluginInfo.ManagedPlugin, PluginState.Ready, ON_DEACTIVATE_TIMEOUT))
                    {
                        exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                        return false;
                    }
                    goto case PluginState.Ready;

                case PluginState.Starting:
                case PluginState.Preloading:
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                // These states already count as usable, so no plugin callback runs.
                case PluginState.Active:
                case PluginState.Busy:
                case PluginState.SoftDependencyFailure:
                case PluginState.Loading:
                    exception = null;
                    return true;

                // Reached for any PluginState value without a case above.
                default:
                    throw new ArgumentOutOfRangeException("PluginState");
            }
        }

        /// <summary>
        /// Mirrors TryActivatePlugin for the opposite direction, but does not touch the last
        /// request timestamp. States treated as already deactivated succeed without calling the
        /// plugin.
        /// </summary>
        private static bool TryDeactivatePlugin(Type contractType, out IManagedPlugin managedPlugin, out Exception exception)
        {
            VerifyInitialized();

            if (!_ContractTypePluginInfoMap.TryGetValue(contractType, out PluginInfo pluginInfo))
            {
                throw new ArgumentException(string.Format("Plugin with contract type {0} not exist", contractType));
            }

            managedPlugin = pluginInfo.ManagedPlugin;

            switch (pluginInfo.ManagedPlugin.PluginStateInfo.State)
            {
                case PluginState.Active:
                case PluginState.Busy:
                case PluginState.SoftDependencyFailure:
                    // Runs synchronously without a timeout. Success requires the plugin to report
                    // Ready right after the call returns.
                    pluginInfo.ManagedPlugin.OnDeactivatePlugin();
                    if (pluginInfo.ManagedPlugin.PluginStateInfo.State == PluginState.Ready)
                    {
                        goto case PluginState.Ready;
                    }
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                case PluginState.Blocked:
                case PluginState.Releasing:
                case PluginState.Unloading:
                case PluginState.Unknown:
                case PluginState.IgnoredOnPreload:
                case PluginState.IgnoredOnStart:
                case PluginState.IgnoredOnActivate:
                case PluginState.IgnoredOnDeactivate:
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                case PluginState.Activating:
                    // A plugin still activating is waited for until it becomes Active, then
                    // deactivated through the Active path.
                    if (!WaitForState(pluginInfo.ManagedPlugin, PluginState.Active, ON_ACTIVATE_TIMEOUT))
                    {
                        exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                        return false;
                    }
                    goto case PluginState.Active;

                case PluginState.Deactivating:
                    if (!WaitForState(pluginInfo.ManagedPlugin, PluginState.Ready, ON_DEACTIVATE_TIMEOUT))
                    {
                        exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                        return false;
                    }
                    goto case PluginState.Ready;

                case PluginState.Starting:
                case PluginState.Preloading:
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                // Failed, inactive and loading states need no deactivation and are reported as
                // success.
                case PluginState.Ready:
                case PluginState.Failed:
                case PluginState.FailedOnActivate:
                case PluginState.HardDependencyFailure:
                case PluginState.Inactive:
                case PluginState.Loading:
                    exception = null;
                    return true;

                default:
                    throw new ArgumentOutOfRangeException("PluginState");
            }
        }

        private static void AddBootstrapPlugins()
        {
            // Blocked plugins are still registered and listed for bootstrap. Their state is set to
            // Blocked, so later activation attempts fail with a state exception instead of an
            // unknown-contract error.
            var blockedPlugins = _PluginSourcesManager.GetBlockedPlugins().ToArray();
            // Every plugin the agent returns here is cast to IContract and IManagedPlugin; a
            // plugin lacking either interface throws InvalidCastException.
            var frameworkPluginList = _Agent.FindPluginsByType(typeof(IContract));

            foreach (var frameworkPlugin in frameworkPluginList)
            {
                var contractType = ContractManager.GetImplementedContract((IContract)frameworkPlugin);
                var contractName = contractType.Name;

                if (blockedPlugins.Contains(contractName))
                {
                    ((IManagedPlugin)frameworkPlugin).PluginStateInfo = PluginStateInfo.Blocked;
                    _Logger.Warn($"{nameof(AddBootstrapPlugins)}: the plugin for {contractName} contract is blocked");
                }

                _ContractTypePluginInfoMap.Add(
                    contractType,
                    new PluginInfo()
                    {
                        ContractName = contractName,
                        LastRequestTimestamp = DateTime.MinValue,
                        ManagedPlugin = (IManagedPlugin)frameworkPlugin
                    });

                _BootstrapPluginList.Add(contractType);
            }
        }

        /// <summary>
        /// Builds the Plugins folder under the install folder and returns an empty string if the
        /// path cannot be resolved. GetFullPath only validates the path here; its result is not
        /// used.
        /// </summary>
        private static string PluginFolder
        {
            get
            {
                var path = Path.Combine(ApplicationData.InstallFolder, "Plugins");

                bool getFullPathFailed = false;
                try
                {
                    Path.GetFullPath(path);
                }
                catch (ArgumentException ex)
                {
                    _Logger.Warn($"Irretrievable Plug-in absolute path: {path}", ex);
                    getFullPathFailed = true;
                }
                catch (SecurityException ex)
                {
                    _Logger.Warn($"PluginManager caller missing required permissions to Plug-in path: {path}.", ex);
                    getFullPathFailed = true;
                }
                if (getFullPathFailed)
                    return string.Empty;

                return path;
            }
        }

        /// <summary>
        /// For each contract name, loads exactly one matching assembly from the plugin folder and
        /// starts it with a thirty-second limit. Only plugins whose contract name resolves to a
        /// registered contract type are added to the map.
        /// </summary>
        private static void LoadPlugins()
        {
            var pluginsContractNames = _PluginSourcesManager.GetPlugins().ToList();
            var pluginCount = 1;
            var totalPlugins = pluginsContractNames.Count;
            foreach (var contractName in pluginsContractNames)
            {
                _Logger.Info($"{nameof(LoadPlugins)}: {contractName}: Plug-in {pluginCount++} of {totalPlugins}");

                var pluginWildcard = ContractNameToPluginWildcard(contractName);

                // Each contract gets its own source containing only the plugin folder filtered by
                // one wildcard, so the agent returns only the assemblies matching that contract.
                var pluginSources = _Agent
                    .LoadPlugins<IAgentPlugin>(new PluginSourcesBuilder<IAgentPlugin>(null)
                        .AddDirectory(PluginFolder, new[] { pluginWildcard }, null)
                        .Build());

                if (pluginSources.Count < 1)
                {
                    _Logger.Warn($"{nameof(LoadPlugins)}: {pluginWildcard} not found by Agent.");
                    continue;
                }

                // More than one match is treated as fatal. The exception leaves the loop and
                // Initialize, and contracts later in the list are never loaded.
                if (pluginSources.Count > 1)
                {
                    throw new InvalidOperationException(
                        $"Agent found more than one plug-in matching: {pluginWildcard}.");
                }

                var pluginSource = pluginSources.First();

                // The cast throws if the loaded plugin does not implement IManagedPlugin.
                IManagedPlugin managedPlugin = (IManagedPlugin)pluginSource;

                if (pluginSource is IAgentPlugin agentPlugin)
                {
                    // A start that throws counts as finished here. Only a timeout forces
                    // IgnoredOnStart, and the logged state shows how the start ended.
                    if (!Execute(() => _Agent.StartPlugin(agentPlugin), ON_START_TIMEOUT))
                    {
                        managedPlugin.PluginStateInfo = PluginStateInfo.IgnoredOnStart;
                        _Logger.Warn($"{nameof(LoadPlugins)}: {contractName} OnStart timed out");
                    }

                    _Logger.Info(
                        $"{nameof(LoadPlugins)}: {contractName} State: {managedPlugin.PluginStateInfo.State}."
                        + $" Reason: {managedPlugin.PluginStateInfo.Reason}.");
                }

                // Checked after starting, so a plugin without a registered contract has already
                // been started but is never tracked.
                var contractType = ContractManager.GetContract(contractName);
                if (contractType == null)
                {
                    _Logger.Warn($"{nameof(LoadPlugins)}: no contract registered for {contractName}.");
                    continue;
                }

                _ContractTypePluginInfoMap.Add(
                    contractType,
                    new PluginInfo()
                    {
                        ContractName = contractName,
                        LastRequestTimestamp = DateTime.MinValue,
                        ManagedPlugin = managedPlugin
                    });
            }
        }

        /// <summary>
        /// Per-plugin bookkeeping stored in the contract map; LastRequestTimestamp starts at
        /// DateTime.MinValue, so an Active plugin never requested through activation is past the
        /// idle threshold at the first timer tick.
        /// </summary>
        private class PluginInfo
        {
            public string ContractName { get; set; }

            public IManagedPlugin ManagedPlugin { get; set; }

            public DateTime LastRequestTimestamp { get; set; }
        }

        private static void UpdatePluginStateTimer_Elapsed(object state)
        {
            // Locking the timer object keeps a slow run from overlapping the next tick; an
            // overlapping tick returns at once instead of waiting.
            if (!Monitor.TryEnter(_UpdatePluginStateTimer))
            {
                // Already updating.
                return;
            }

            try
            {
                foreach (var pluginInfo in _ContractTypePluginInfoMap.Select(keyValuePair => keyValuePair.Value))
                {
                    try
                    {
                        switch (pluginInfo.ManagedPlugin.PluginStateInfo.State)
                        {
                            case PluginState.Active:
                                // Example: a plugin last requested at 10:00 and still Active is
                                // deactivated at a tick after 10:10, because the elapsed time
                                // exceeds ten minutes.
                                if (DateTime.UtcNow.Subtract(pluginInfo.LastRequestTimestamp) > PLUGIN_INACTIVATE_THRESHOLD)
                                {
                                    _Logger.Info($"{nameof(UpdatePluginStateTimer_Elapsed)}: PluginManager will deactivate idle plugin {pluginInfo.ContractName}");
                                    pluginInfo.ManagedPlugin.OnDeactivatePlugin();
                                }
                                break;
                            case PluginState.Inactive:
                            case PluginState.ResetRequested:
                                _Logger.Info($"{nameof(UpdatePluginStateTimer_Elapsed)}: PluginManager will reset plugin {pluginInfo.ContractName}");
                                // Resetting means a deactivate followed by an activate, both
                                // without time limits; an exception from either is caught per
                                // plugin below, so other plugins are still processed.
                                pluginInfo.ManagedPlugin.OnDeactivatePlugin();
                                pluginInfo.ManagedPlugin.OnActivatePlugin();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        _Logger.Error($"{nameof(UpdatePluginStateTimer_Elapsed)}: state update of plugin {pluginInfo.ContractName} failed.", ex);
                    }
                }
            }
            finally
            {
                Monitor.Exit(_UpdatePluginStateTimer);
            }
        }

        /// <exception cref="System.InvalidOperationException">PluginManager is not initialized yet.</exception>
        private static void VerifyInitialized()
        {
            if (!Initialized)
            {
                throw new InvalidOperationException("plugin manager is not initialized.");
            }
        }

        /// <summary>
        /// Runs the action on a thread-pool task and waits for either the task or the timeout
        /// signal. The result is the task's IsCompleted flag: a faulted task counts as done. On
        /// timeout the task keeps running in the background.
        /// </summary>
        private static bool Execute(Action action, TimeSpan timeout)
        {
            using (var cancellationTokenSource = new CancellationTokenSource(timeout))
            {
                var completion = new TaskCompletionSource<bool>();
                // The timeout only completes this task to wake WaitAny; the value set is never
                // read.
                var cancellationTokenRegistration = cancellationTokenSource.Token.Register(() =>
                {
                    completion.TrySetResult(true);
                });

                try
                {
                    var task = Task.Factory.StartNew(action);
                    Task.WaitAny(task, completion.Task);

                    return task.IsCompleted;
                }
                finally
                {
                    cancellationTokenRegistration.Dispose();
                }
            }
        }

        /// <summary>
        /// Blocks the calling thread until the plugin raises a change whose target state equals the
        /// requested one, returning true, or until the timeout sets false.
        /// </summary>
        private static bool WaitForState(IManagedPlugin managedPlugin, PluginState state, TimeSpan timeout)
        {
            using (var cancellationTokenSource = new CancellationTokenSource(timeout))
            {
                var completion = new TaskCompletionSource<bool>();
                var cancellationTokenRegistration = cancellationTokenSource.Token.Register(() =>
                {
                    completion.TrySetResult(false);
                });

                try
                {
                    managedPlugin.PluginStateChanged += PluginStateChanged;
                    try
                    {
                        // Result blocks here. An exception set by the handler surfaces from Result
                        // wrapped in an AggregateException, after the handler is removed.
                        return completion.Task.Result;
                    }
                    finally
                    {
                        managedPlugin.PluginStateChanged -= PluginStateChanged;
                    }
                }
                finally
                {
                    cancellationTokenRegistration.Dispose();
                }

                // The local function captures the target state and the completion source, so each
                // wait gets its own handler that can be unsubscribed exactly.
                void PluginStateChanged(object sender, PluginStateChangedEventArgs e)
                {
                    try
                    {
                        if (e.ValueTo.State == state)
                        {
                            completion.TrySetResult(true);
                        }
                    }
                    catch (Exception ex)
                    {
                        completion.TrySetException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Drops the first character of the contract name and inserts the rest into an assembly
        /// file pattern. For example, "IAuditing" becomes "Torritix.*.Plugin.Auditing.dll". An
        /// empty name makes Substring throw.
        /// </summary>
        private static string ContractNameToPluginWildcard(string contractName)
        {
            return $"Torritix.*.Plugin.{contractName.Substring(1)}.dll";
        }
    }
}
