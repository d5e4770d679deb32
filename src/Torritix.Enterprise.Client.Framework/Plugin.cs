/*
 * Base class for a concrete plugin that passes its own type as TPlugin; it turns the host's
 * lifecycle calls into protected virtual hooks. The host calls start, activate, deactivate and
 * stop through the explicit interface methods. Each of these wraps its hook in a try block,
 * records a failure state when an exception escapes, and logs how long it took. Every state change
 * goes through one private property, which raises PluginStateChanged and reports activation
 * failures to telemetry. Settings access and incoming events can trigger activation through the
 * plugin manager before they reach the settings object built at start or the OnNotification hook.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Torritix.Obviria.FrameworkCore.ObjectExtension;
using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Enterprise.Client.Framework.Extension;
using Torritix.Enterprise.Client.Framework.Notification;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract;
using RalveZa.Contract.Common;
using RalveZa.Contract.Notification;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Toast;
using RalveZa.Contract.Telemetry;
using RalveZa.PluginSources;

namespace Torritix.Enterprise.Client.Framework
{
    /// <summary>
    /// TPlugin must be the deriving class itself: the constructor casts this to TPlugin, and
    /// PluginMetadata&lt;TPlugin&gt; reads the contract interface and the PluginInfo attribute from
    /// that type.
    /// </summary>
    public abstract class Plugin<TPlugin> : IContract, IManagedPlugin, IReceivesAgentNotifications, IAgentPlugin, IFrameworkPlugin, IPluginSettings, ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>, IPluginNotificationHandler where TPlugin : class, IContract
    {
        /// <summary>
        /// Static fields belong to each closed generic type, so every TPlugin gets its own logger
        /// and its own Instance slot.
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(TPlugin).Assembly, typeof(Plugin<TPlugin>));
        /// <summary>
        /// Filled once by the constructor and never cleared in this class; it is null until the
        /// plugin has been constructed.
        /// </summary>
        private static TPlugin _Instance;
        /// <summary>
        /// Starts as Inactive. The protected PluginStateInfo setter cannot bring the plugin back to
        /// this state; only the host-facing properties and the lifecycle methods can.
        /// </summary>
        private PluginStateInfo _PluginStateInfo = RalveZa.Contract.Common.PluginStateInfo.Inactive;
        private event PluginStateChangedEventHandler _PluginStateChanged;
        private IConfigurationHandler _ConfigurationHandler;
        private SettingsRequestHandler[] _SettingsHandlerArray;
        /// <summary>
        /// Keeps the settings handlers from being added to the aggregator twice when activation is
        /// repeated; deactivation clears it.
        /// </summary>
        private bool _IsSettingsHandlerArrayInUse;

        /// <summary>
        /// Stays Undefined (the default) until EnableNotifying runs; while Undefined,
        /// OnNotification throws unless the plugin is OnDemand or in Failure.
        /// </summary>
        private NotifyingActivationMode _NotifyingActivationMode;

        /// <summary>
        /// Gives other code access to the single constructed plugin of this type.
        /// </summary>
        public static TPlugin Instance => _Instance;

        public string PluginId => PluginMetadata<TPlugin>.Id;
        public string PluginName => PluginMetadata<TPlugin>.Name;
        public string PluginVersion => PluginMetadata<TPlugin>.Version;
        public string PluginDescription => PluginMetadata<TPlugin>.Description;
        /// <summary>
        /// Reported to the host through GetAgentPluginInfo; derived plugins override it to report
        /// themselves as disabled.
        /// </summary>
        public virtual bool IsEnabled => true;

        protected IAgent Agent { get; }

        public IPluginCommandRouter CommandRouter { get; private set; }

        public IPluginScheduler Scheduler { get; private set; }

        event PluginStateChangedEventHandler IManagedPlugin.PluginStateChanged
        {
            add => _PluginStateChanged += value;
            remove => _PluginStateChanged -= value;
        }

        /// <summary>
        /// This host-side setter does no validation; it wraps the bare state in a new
        /// PluginStateInfo, so any state can be set this way.
        /// </summary>
        [Obsolete("This property will be removed soon. Please use IManagedPlugin.PluginStateInfo instead.")]
        PluginState IManagedPlugin.PluginState
        {
            get => PrivatePluginStateInfo.State;
            set => PrivatePluginStateInfo = new PluginStateInfo(value);
        }

        PluginStateInfo IManagedPlugin.PluginStateInfo
        {
            get => PrivatePluginStateInfo;
            set => PrivatePluginStateInfo = value;
        }

        /// <summary>
        /// Every assignment raises PluginStateChanged with the previous and new values, even when
        /// they are equal; this is why all state writes in this class go through here.
        /// </summary>
        private PluginStateInfo PrivatePluginStateInfo
        {
            get => _PluginStateInfo;
            set
            {
                var pluginStateInfoPrevious = _PluginStateInfo;
                _PluginStateInfo = value;
                OnPluginStateChanged(new PluginStateChangedEventArgs(pluginStateInfoPrevious, value));
            }
        }

        /// <summary>
        /// Goes through the validating PluginStateInfo setter, so the same state restrictions
        /// apply.
        /// </summary>
        [Obsolete("This property will be removed soon. Please use PluginStateInfo instead.")]
        protected PluginState PluginState
        {
            get => PluginStateInfo.State;
            set => PluginStateInfo = new PluginStateInfo(value);
        }

        /// <summary>
        /// Derived plugins may set only the states listed below. Any other state throws
        /// ArgumentOutOfRangeException, for example Inactive, Activating, Deactivating, Ready,
        /// OnDemandActive or FailedOnDeactivate.
        /// </summary>
        protected PluginStateInfo PluginStateInfo
        {
            get => PrivatePluginStateInfo;
            set
            {
                var state = value.State;
                switch (state)
                {
                    case PluginState.OnDemand:
                    case PluginState.Active:
                    case PluginState.HardDependencyFailure:
                    case PluginState.Failure:
                    case PluginState.FailedOnStart:
                    case PluginState.FailedOnStop:
                    case PluginState.FailedOnActivate:
                    case PluginState.Busy:
                    case PluginState.SoftDependencyFailure:
                    case PluginState.ResetRequested:
                        PrivatePluginStateInfo = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, $"Plugins are not permitted to set {value.State} state directly, it is controlled by the framework");
                }
            }
        }

        /// <summary>
        /// Built in OnStartPlugin and set back to null in OnStopPlugin, so it is null outside that
        /// window.
        /// </summary>
        public IPluginSettingsWirable PluginSettings { get; private set; }

        /// <summary>
        /// Interlocked.CompareExchange stores this instance atomically, and only if the slot is
        /// empty. A second construction for the same TPlugin therefore throws, even when two
        /// constructions run at once.
        /// </summary>
        protected Plugin(IAgent agent)
        {
            if (Interlocked.CompareExchange(ref _Instance, (TPlugin)(object)this, null) != null)
            {
                throw new InvalidOperationException("Expected single instance of " + typeof(TPlugin).Name + " plugin per application lifecycle");
            }

            Agent = agent;
        }

        /// <summary>
        /// Records how incoming events affect activation, then registers with the agent's event
        /// manager. The NotifyingMode subtype picks the registration: every event, every event
        /// except a list of ids, or only a list of ids.
        /// </summary>
        protected void EnableNotifying(NotifyingActivationMode activationMode, NotifyingMode notifyingMode)
        {
            if (activationMode == NotifyingActivationMode.Undefined)
            {
                throw new ArgumentException("activationMode must be defined");
            }

            _NotifyingActivationMode = activationMode;

            var eventManager = Agent.GetEventManager();
            switch (notifyingMode)
            {
                case NotifyAlways _:
                    eventManager.RegisterAlways(this);
                    break;
                case NotifyExcluding excluding:
                    eventManager.RegisterExcluding(this, excluding.EventIdList);
                    break;
                case NotifyIncluding including:
                    eventManager.RegisterIncluding(this, including.EventIdList);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(notifyingMode));
            }
        }

        /// <summary>
        /// After this call, any notification that still arrives throws in OnNotification unless the
        /// plugin is OnDemand or in Failure.
        /// </summary>
        protected void DisableNotifying()
        {
            _NotifyingActivationMode = NotifyingActivationMode.Undefined;
            Agent.GetEventManager().Unregister(this);
        }

        /// <summary>
        /// The default passes CommandRouter, so it needs OnStartPlugin to have created the router
        /// before calling it.
        /// </summary>
        protected virtual IPluginSettingsWirable CreateSettings()
        {
            return new PluginSettings<TPlugin>(Agent, CommandRouter, CreateSettingsLocalization());
        }

        /// <summary>
        /// Null means there is no configuration handler; start and stop skip it through
        /// null-conditional calls.
        /// </summary>
        protected virtual IConfigurationHandler CreateConfigurationHandler()
        {
            return null;
        }

        protected virtual ISettingsLocalization CreateSettingsLocalization()
        {
            return null;
        }

        /// <summary>
        /// Returning null is also accepted; OnStartPlugin replaces it with an empty array.
        /// </summary>
        protected virtual SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[0];
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnNotification(Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
        {
        }

        protected virtual void OnDeactivate()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnNotify(AgentNotification code)
        {
        }

        protected virtual void OnUserAction(ActionInfo actionInfo)
        {
        }

        /// <summary>
        /// Subscribers run before the log line. Afterwards, a change to FailedOnActivate is
        /// reported to telemetry, except by the telemetry plugin itself.
        /// </summary>
        private void OnPluginStateChanged(PluginStateChangedEventArgs e)
        {
            _PluginStateChanged?.Invoke(this, e);

            // log
            _Logger.Info($"PluginState is changed for {typeof(TPlugin).Name}: {e.ValueFrom.State} -> {e.ValueTo.State}");

            // if the plugin failed on activation, create a telemetry event for reporting. However, telemetry plugin can't create such event for itself
            if (e.ValueTo.State == PluginState.FailedOnActivate && !(this is ITelemetry))
            {
                // When the plugin manager is not yet initialized, the report waits for its
                // initialization event.
                if (PluginManager.Initialized)
                {
                    SendTelemetryPluginStateChangedEvent(new TelemetryPluginStateChangedEvent("DO-PluginFailure", PluginName, e.ValueFrom.State, e.ValueTo.State, "OnActivate", e.ValueTo.Reason));
                }
                else
                {
                    // The variable is declared before the lambda is assigned so the lambda can
                    // unsubscribe itself; the deferred report is therefore sent only once.
                    EventHandler callback = null;
                    callback = (sender, _) =>
                    {
                        SendTelemetryPluginStateChangedEvent(new TelemetryPluginStateChangedEvent("DO-PluginFailure", PluginName, e.ValueFrom.State, e.ValueTo.State, "OnStart", e.ValueTo.Reason));
                        PluginManager.OnPluginManagerInitialized -= callback;
                    };
                    PluginManager.OnPluginManagerInitialized += callback;
                }
            }
        }

        /// <summary>
        /// Never throws: a missing telemetry contract, a refused queue or an exception is only
        /// logged, so telemetry problems cannot abort a state assignment.
        /// </summary>
        private void SendTelemetryPluginStateChangedEvent(TelemetryPluginStateChangedEvent @event)
        {
            try
            {
                var telemetry = CommandRouter.Get<ITelemetry>();
                if (telemetry == null)
                {
                    _Logger.Warn($"Failed to send event if telemetry is not ready when {nameof(PluginStateInfo)} is set from {@event.From} to {@event.To} {@event.When}");
                }
                else
                {
                    if (telemetry.Send(@event))
                    {
                        _Logger.Info($"Event for {@event.PluginName} is queued. {@event.From} to {@event.To} {@event.When}");
                    }
                    else
                    {
                        _Logger.Warn($"Failed to queue event for {@event.PluginName}. {@event.From} to {@event.To} {@event.When}");
                    }
                }
            }
            catch (Exception e)
            {
                _Logger.Warn($"Failed to send event when {nameof(PluginStateInfo)} is set from {@event.From} to {@event.To} {@event.When}", e);
            }
        }

        /// <summary>
        /// new Guid(PluginId) needs the PluginInfo Id to be a GUID string; otherwise it throws
        /// FormatException.
        /// </summary>
        AgentPluginInfo IAgentPlugin.GetAgentPluginInfo()
        {
            return new AgentPluginInfo
            {
                PluginName = PluginName,
                PluginGuid = new Guid(PluginId),
                PluginVersion = PluginVersion,
                PluginDescription = PluginDescription,
                PluginEnabled = IsEnabled
            };
        }

        /// <summary>
        /// Any exception, including one from CreateSettings or OnStart, sets FailedOnStart and is
        /// logged, not rethrown. On success the state is left unchanged, so it stays Inactive
        /// unless OnStart set another state.
        /// </summary>
        void IAgentPlugin.OnStartPlugin()
        {
            try
            {
                _Logger.Info("Plugin " + typeof(TPlugin).Name + " starting");

                var stopWatch = Stopwatch.StartNew();

                _ConfigurationHandler = CreateConfigurationHandler();
                // The configuration handler is created first and receives the name of the contract
                // interface.
                _ConfigurationHandler?.OnCreate(PluginMetadata<TPlugin>.ContractType.Name);

                // The router must exist before CreateSettings, because the default settings
                // factory takes it as an argument.
                CommandRouter = new PluginCommandRouter(Agent, PluginMetadata<TPlugin>.ContractType);
                Scheduler = new PluginScheduler<TPlugin>(Agent.GetScheduler(), true);

                PluginSettings = CreateSettings() ?? throw new InvalidOperationException("CreateSettings must return a non-null IPluginSettings<" + PluginMetadata<TPlugin>.ContractType.Name + "> object");

                // A null handler array is replaced with an empty one, so the later stop, activate
                // and deactivate steps always have an array to iterate.
                _SettingsHandlerArray = CreateSettingsHandler() ?? new SettingsRequestHandler[0];

                // Handlers are created here only when the settings object is an aggregator; they
                // are added to it later, on activation.
                if (PluginSettings is IPluginSettingsAggregator settingsAggregator)
                {
                    _SettingsHandlerArray.Execute(handler => handler.OnCreate(settingsAggregator));
                }

                OnStart();

                stopWatch.Stop();

                _Logger.Info($"Plugin {typeof(TPlugin).Name} started in {stopWatch.ElapsedMilliseconds} ms with {PrivatePluginStateInfo.State} state");
            }
            catch (Exception e)
            {
                // This assignment goes through the private property, so PluginStateChanged is
                // raised here as well.
                PrivatePluginStateInfo = RalveZa.Contract.Common.PluginStateInfo.FailedOnStart;
                _Logger.Error("Plugin start error", e);
            }
        }

        /// <summary>
        /// Tears down in roughly the reverse of the start order: the OnStop hook, handler disposal,
        /// the scheduler, then the configuration handler. An exception sets FailedOnStop.
        /// </summary>
        void IAgentPlugin.OnStopPlugin()
        {
            try
            {
                _Logger.Info("Plugin " + typeof(TPlugin).Name + " stopping");

                var stopWatch = Stopwatch.StartNew();

                OnStop();

                if (PluginSettings is IPluginSettingsAggregator settingsAggregator)
                {
                    _SettingsHandlerArray.Execute(handler => handler.OnDispose(settingsAggregator));
                }

                _SettingsHandlerArray = null;
                PluginSettings = null;
                Scheduler.Dispose();

                _ConfigurationHandler?.OnDispose();

                stopWatch.Stop();
                _Logger.Info($"Plugin {typeof(TPlugin).Name} stopped in {stopWatch.ElapsedMilliseconds} ms with {PrivatePluginStateInfo.State} state");
            }
            catch (Exception e)
            {
                PrivatePluginStateInfo = RalveZa.Contract.Common.PluginStateInfo.FailedOnStop;
                _Logger.Error("Plugin stop error", e);
            }
        }

        void IManagedPlugin.OnActivatePlugin()
        {
            try
            {
                // Does nothing when the plugin is already OnDemand, Active or in Failure.
                if (PrivatePluginStateInfo.State != PluginState.OnDemand &&
                    PrivatePluginStateInfo.State != PluginState.Active &&
                    PrivatePluginStateInfo.State != PluginState.Failure)
                {
                    _Logger.Info("Plugin " + typeof(TPlugin).Name + " activating");

                    var stopWatch = Stopwatch.StartNew();

                    // Activating is set before the hook runs, so OnActivate can replace it with a
                    // state of its own.
                    PrivatePluginStateInfo = RalveZa.Contract.Common.PluginStateInfo.Activating;

                    OnActivate();

                    // If the hook kept Activating or chose OnDemandActive, the plugin becomes
                    // Active; any other state the hook set, such as Busy or OnDemand, is kept.
                    if (PrivatePluginStateInfo.State == PluginState.Activating || PrivatePluginStateInfo.State == PluginState.OnDemandActive)
                    {
                        PrivatePluginStateInfo = RalveZa.Contract.Common.PluginStateInfo.Active;
                    }

                    // Handlers are added only in Active, OnDemand, Busy or Failure, and only once
                    // per activation cycle because of the in-use flag.
                    if (PrivatePluginStateInfo.State == PluginState.Active || PrivatePluginStateInfo.State == PluginState.OnDemand || PrivatePluginStateInfo.State == PluginState.Busy ||
                        PrivatePluginStateInfo.State == PluginState.Failure)
                    {
                        if (!_IsSettingsHandlerArrayInUse)
                        {
                            _IsSettingsHandlerArrayInUse = true;
                            if (PluginSettings is IPluginSettingsAggregator settingsAggregator)
                            {
                                _SettingsHandlerArray.Execute(settingsAggregator.AddHandler);
                            }
                        }
                    }

                    stopWatch.Stop();

                    _Logger.Info($"Plugin {typeof(TPlugin).Name} activated in {stopWatch.ElapsedMilliseconds} ms with {PrivatePluginStateInfo.State} state");
                }
            }
            catch (Exception e)
            {
                // Setting FailedOnActivate here triggers the telemetry report in
                // OnPluginStateChanged.
                PrivatePluginStateInfo = RalveZa.Contract.Common.PluginStateInfo.FailedOnActivate;
                _Logger.Error("Plugin activate error", e);
            }
        }

        void IManagedPlugin.OnDeactivatePlugin()
        {
            try
            {
                // Does nothing when the plugin is already Inactive, Deactivating or in Failure.
                if (PrivatePluginStateInfo.State != PluginState.Inactive &&
                    PrivatePluginStateInfo.State != PluginState.Deactivating &&
                    PrivatePluginStateInfo.State != PluginState.Failure)
                {
                    _Logger.Info("Plugin " + typeof(TPlugin).Name + " deactivating");

                    var stopWatch = Stopwatch.StartNew();

                    PrivatePluginStateInfo = RalveZa.Contract.Common.PluginStateInfo.Deactivating;

                    // Handlers are removed before OnDeactivate runs, and the flag is cleared so
                    // the next activation adds them again.
                    if (PluginSettings is IPluginSettingsAggregator settingsAggregator)
                    {
                        _SettingsHandlerArray.All(settingsAggregator.RemoveHandler);
                    }

                    _IsSettingsHandlerArrayInUse = false;

                    OnDeactivate();

                    // The plugin becomes Ready only if it stayed Deactivating; a state set by
                    // OnDeactivate is kept.
                    if (PrivatePluginStateInfo.State == PluginState.Deactivating)
                    {
                        PrivatePluginStateInfo = new PluginStateInfo(PluginState.Ready);
                    }

                    stopWatch.Stop();
                    _Logger.Info($"Plugin {typeof(TPlugin).Name} deactivated in {stopWatch.ElapsedMilliseconds} ms with {PrivatePluginStateInfo.State} state");
                }
            }
            catch (Exception e)
            {
                PrivatePluginStateInfo = RalveZa.Contract.Common.PluginStateInfo.FailedOnDeactivate;
                _Logger.Error("Plugin deactivate error", e);
            }
        }

        void IReceivesAgentNotifications.OnAgentNotify(AgentNotification code)
        {
            try
            {
                // Exceptions from this hook are logged but do not change the plugin state, unlike
                // in the lifecycle methods.
                OnNotify(code);
            }
            catch (Exception e)
            {
                _Logger.Error("Plugin notify error", e);
            }
        }

        Result ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>.SetValue(SettingsName name, object value)
        {
            // treat it as user activity; discard result
            PluginManager.ActivatePlugin(ContractManager.GetImplementedContract(this));
            // PluginSettings is null before start and after stop, so a call outside that window
            // throws NullReferenceException; the same holds for the other settings accessors.
            return PluginSettings.SetValue(name, value);
        }

        Result ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>.SetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
        {
            // treat it as user activity; discard result
            PluginManager.ActivatePlugin(ContractManager.GetImplementedContract(this));
            return PluginSettings.SetMetadata(name, metadata);
        }

        object ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>.GetValue(SettingsName name)
        {
            // treat it as user activity; discard result
            PluginManager.ActivatePlugin(ContractManager.GetImplementedContract(this));
            return PluginSettings.GetValue(name);
        }

        SettingsItem ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>.GetItem(SettingsName name)
        {
            // treat it as user activity; discard result
            PluginManager.ActivatePlugin(ContractManager.GetImplementedContract(this));
            return PluginSettings.GetItem(name);
        }

        IReadOnlyList<SettingsItem> ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>.GetItemList()
        {
            // The list queries use TryActivatePlugin instead; when activation fails they return an
            // empty read-only list rather than throwing.
            if (!PluginManager.TryActivatePlugin(ContractManager.GetImplementedContract(this), out _))
            {
                return new List<SettingsItem>().AsReadOnly();
            }

            return PluginSettings.GetItemList();
        }

        IReadOnlyList<SettingsItem> ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>.GetItemList(string pattern)
        {
            if (!PluginManager.TryActivatePlugin(ContractManager.GetImplementedContract(this), out _))
            {
                return new List<SettingsItem>().AsReadOnly();
            }

            return PluginSettings.GetItemList(pattern);
        }

        IReadOnlyList<SettingsItem> ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>.GetItemList(string pattern, Predicate<SettingsBaseItemMetadata> metadataFilter)
        {
            if (!PluginManager.TryActivatePlugin(ContractManager.GetImplementedContract(this), out _))
            {
                return new List<SettingsItem>().AsReadOnly();
            }

            // This overload goes through the descriptor interface, so PluginSettings must
            // implement it, or the cast throws InvalidCastException.
            return ((ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>) PluginSettings).GetItemList(pattern, metadataFilter);
        }

        /// <summary>
        /// Outside OnDemand and Failure, the activation mode decides what happens. Ignore drops the
        /// event, Activate activates the plugin and then forwards the event, and Undefined throws.
        /// In OnDemand or Failure the event is forwarded without checking the mode. Nothing here
        /// catches exceptions from the hook.
        /// </summary>
        void IPluginNotificationHandler.OnNotification(Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
        {
            if (PluginStateInfo.State != PluginState.OnDemand && PluginStateInfo.State != PluginState.Failure)
            {
                switch (_NotifyingActivationMode)
                {
                    case NotifyingActivationMode.Undefined:
                        throw new InvalidOperationException("NotifyingActivationMode is in Undefined state");
                    case NotifyingActivationMode.Ignore:
                        return;
                    case NotifyingActivationMode.Activate:
                        PluginManager.ActivatePlugin(ContractManager.GetImplementedContract(this));
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(_NotifyingActivationMode));
                }
            }

            // The arguments are joined with commas only for the log line, using each argument's
            // ToString.
            var buffer = string.Join(", ", args);
            _Logger.Info($"Event->{typeof(TPlugin).Name}: <{eventId}> [{source} | {eventType}] ({buffer})");

            OnNotification(eventId, source, eventType, args);
        }

        void IContract.OnUserAction(ActionInfo actionInfo)
        {
            try
            {
                // As with agent notifications, a failing hook is logged and the state is left
                // unchanged.
                OnUserAction(actionInfo);
            }
            catch (Exception e)
            {
                _Logger.Error("Plugin user action error", e);
            }
        }

        PluginStateInfo IContract.GetPluginState()
        {
            return PluginStateInfo;
        }
    }
}
