/*
 * Routes remote calls and notifications to agent plugins by contract name. For a call,
 * CommandRouter asks the agent for the plugin. ContractHolder keeps one holder per contract name,
 * and ContractMethod keeps one MethodEntry per list of run-time argument types. MethodEntry then
 * finds the interface and the matching method on first use, and compiles a delegate that invokes
 * it. Notifications bypass these caches and go straight to the agent's event manager. The shown
 * code never removes cached holders, methods or delegates, so reflection and compilation happen
 * once per contract, method name and argument-type list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Torritix.Obviria.Logger;
using Torritix.Obviria.ServiceModel.Description;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Communication;
using Torritix.Enterprise.Client.Framework.Extension;
using RalveZa.Communication;
using RalveZa.Contract;
using RalveZa.Contract.Notification;

namespace RalveZa.CommandRouter
{
    /// <summary>
    /// One instance serves every request, as WCF requires when a ready-built instance is given to
    /// ServiceHost; IncludeExceptionDetailInFaults returns exception details to the caller inside
    /// faults.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    internal sealed class CommandRouter : ICommandRouter
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(CommandRouter));

        private readonly IAgent _Agent;
        /// <summary>
        /// When true, Execute activates the plugin before calling any method not declared on
        /// IContract itself.
        /// </summary>
        private readonly bool _ActivatePriorCall;

        public CommandRouter(IAgent agent, bool activatePriorCall)
        {
            _Agent = agent ?? throw new ArgumentNullException(nameof(agent));
            _ActivatePriorCall = activatePriorCall;
        }

        /// <summary>
        /// Argument types come from the run-time values, so one method name called with differently
        /// typed values may resolve to different overloads; a null argument is logged as UNKNOWN.
        /// </summary>
        public object Execute(ClientInfo clientInfo, string contractName, string methodName, params object[] args)
        {
            // Make argument list as a string
            var argListString = string.Join(", ", args.Select(item => new
            {
                Argument = item,
                ArgumentType = item?.GetType().Name ?? "UNKNOWN"
            }).Select(item => $"\"{item.Argument}\" as {item.ArgumentType}"));

            // Log the routing information
            _Logger.Info($"Routing: {contractName}.{methodName}({argListString})");

            // Look for the contract type
            var contractType = ContractManager.GetContract(contractName);

            // Lookup contract method
            var contractMethod = ContractHolder.Get((IContract)_Agent.FindPluginByContractName(contractName, true), contractName).GetMethod(methodName);

            // Activate prior call if necessary
            if (_ActivatePriorCall && (!contractMethod.IsGlobal(args)))
                PluginManager.ActivatePlugin(contractType);

            // The scope built from clientInfo is disposed when the invocation returns or throws,
            // so it covers only the plugin call, not the lookup or activation before it.
            using (Torritix.Enterprise.Client.Framework.Communication.RequestContext.Create(clientInfo))
            {
                // Invoke the method
                return contractMethod.Invoke(args);
            }
        }

        /// <summary>
        /// Unlike Execute, this uses no ContractHolder cache and no plugin activation; the plugin
        /// is found by its contract type rather than by name.
        /// </summary>
        public void Notify(string contractName, Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
        {
            // Convert the argument list to string
            var argListString = string.Join(", ", args.Select(item => $"{item.Name}: \"{item.Value}\""));

            // Log the routing information
            _Logger.Info($"Notifying: {contractName}/{source}->{eventType}({argListString})");

            // Look for the contract type
            var contractType = ContractManager.GetContract(contractName);

            // Lookup contract and notify
            var contract = (IContract)_Agent.FindPluginByType(contractType);
            _Agent.GetEventManager().Notify<IContract>(contract, eventId, source, eventType, args);
        }

        /// <summary>
        /// contracts is a lazy query, so names are resolved to plugins only when the event manager
        /// enumerates it, and again on each enumeration.
        /// </summary>
        public void NotifyGroup(IReadOnlyList<string> contractNameList, Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
        {
            // Convert the argument list to string
            var argListString = string.Join(", ", args.Select(item => $"{item.Name}: \"{item.Value}\""));

            // Log the routing information
            _Logger.Info($"Notifying: Group/{source}->{eventType}({argListString})");

            // Collect plugin entities
            var contracts = contractNameList.Select(item => (IContract)_Agent.FindPluginByType(ContractManager.GetContract(item)));

            // Find an event manager for agent and notify with the given parameters
            _Agent.GetEventManager().NotifyGroup<IContract>(contracts, eventId, source, eventType, args);
        }

        /// <summary>
        /// No contract lookup happens here; the event manager alone decides the recipients.
        /// </summary>
        public void NotifyAll(Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
        {
            // Convert the argument list to string
            var argListString = string.Join(", ", args.Select(item => $"{item.Name}: \"{item.Value}\""));

            // Log the routing information
            _Logger.Info($"Notifying: All/{source}->{eventType}({argListString})");

            // Notify all with the given parameters
            _Agent.GetEventManager().NotifyAll(eventId, source, eventType, args);
        }
    }

    /// <summary>
    /// Caches one holder per contract name for the whole process, each with its own per-method-name
    /// cache.
    /// </summary>
    internal sealed class ContractHolder
    {
        /// <summary>
        /// Keyed by contract name, so the first contract object stored under a name is the one
        /// every later Execute with that name invokes.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, ContractHolder> _ContractMap;

        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, ContractMethod> _MethodMap;

        private IPluginNotificationHandler _NotificationHandler;

        public IContract Contract { get; }

        public string ContractName { get; }

        static ContractHolder()
        {
            _ContractMap = new System.Collections.Concurrent.ConcurrentDictionary<string, ContractHolder>();
        }

        private ContractHolder(IContract contract, string contractName)
        {
            if (contract == null)
                throw new ArgumentNullException(nameof(contract));

            if (contractName == null)
                throw new ArgumentNullException(nameof(contractName));

            if (contractName == string.Empty)
                throw new ArgumentException("Contract name must not be empty", nameof(contractName));

            _MethodMap = new System.Collections.Concurrent.ConcurrentDictionary<string, ContractMethod>();
            Contract = contract;
            ContractName = contractName;
        }

        public ContractMethod GetMethod(string methodName)
        {
            // Method names are matched exactly, so names differing only in case get separate
            // entries.
            if (!_MethodMap.TryGetValue(methodName, out var methodEntry))
                _MethodMap.TryAdd(methodName, methodEntry = new ContractMethod(this, methodName));

            return methodEntry;
        }

        /// <summary>
        /// If a holder exists for contractName it is returned and the contract argument is ignored;
        /// otherwise a new one is built, which throws for a null contract or a null or empty name.
        /// </summary>
        public static ContractHolder Get(IContract contract, string contractName)
        {
            if (!_ContractMap.TryGetValue(contractName, out var holder))
                _ContractMap.TryAdd(contractName, holder = new ContractHolder(contract, contractName));

            return holder;
        }
    }

    /// <summary>
    /// Resolves one method name on one contract, picking the overload from the run-time types of
    /// each call's arguments and caching the result per type list.
    /// </summary>
    internal sealed class ContractMethod
    {
        private readonly ContractHolder _ContractHolder;
        private readonly string _MethodName;
        /// <summary>
        /// Keyed by the ordered list of argument type hash codes, so ("a", 5) and (5, "a") get
        /// separate entries.
        /// </summary>
        private readonly Dictionary<MethodSignatureKey, MethodEntry> _SignatureToMethodMap;

        public ContractMethod(ContractHolder contractHolder, string methodName)
        {
            if (contractHolder == null)
                throw new ArgumentNullException(nameof(contractHolder));

            if (methodName == null)
                throw new ArgumentNullException(nameof(methodName));

            if (methodName == string.Empty)
                throw new ArgumentException("Method name must not be empty", nameof(methodName));

            _ContractHolder = contractHolder;
            _MethodName = methodName;
            _SignatureToMethodMap = new Dictionary<MethodSignatureKey, MethodEntry>();
        }

        /// <summary>
        /// A method declared on IContract counts as global, and Execute then calls it without
        /// activating the plugin; resolving here also fills the entry that Invoke reuses.
        /// </summary>
        public bool IsGlobal(object[] args)
        {
            var methodEntry = GetMethodEntry(args);

            return methodEntry.MethodInfo.DeclaringType == typeof(IContract);
        }

        /// <summary>
        /// A new entry resolves lazily, so a missing interface or method surfaces as
        /// ContractNotFoundException or ArgumentException from IsGlobal or from here, whichever
        /// reads the entry first.
        /// </summary>
        public object Invoke(object[] args)
        {
            // Look for the method signature
            var methodEntry = GetMethodEntry(args);

            // Invoke
            return methodEntry.MethodHandler(_ContractHolder.Contract, args);
        }

        private MethodEntry GetMethodEntry(object[] args)
        {
            var key = GetMethodSignatureKey(args);

            if (!_SignatureToMethodMap.TryGetValue(key, out var methodEntry))
                _SignatureToMethodMap.Add(key, methodEntry = new MethodEntry(this, args));

            return methodEntry;
        }

        /// <summary>
        /// A null argument contributes 0, so (null, 5) and ("x", 5) produce different keys and
        /// resolve separately.
        /// </summary>
        private static MethodSignatureKey GetMethodSignatureKey(object[] args)
        {
            return new MethodSignatureKey(
                args.Select(item => item?.GetType().GetHashCode() ?? 0).ToList());
        }

        /// <summary>
        /// Equality compares the lists element by element in order, while the hash only XORs them,
        /// so reordered lists share a hash value but stay unequal.
        /// </summary>
        private sealed class MethodSignatureKey : IEquatable<MethodSignatureKey>
        {
            private readonly List<int> _TypeHashList;

            public MethodSignatureKey(List<int> typeHashList)
            {
                _TypeHashList = typeHashList;
            }

            public override int GetHashCode()
            {
                // Example: hashes [7, 3] give 7 ^ 3 = 4, and [3, 7] also give 4; an empty argument
                // list gives 0.
                return _TypeHashList.Aggregate(0, (hash, item) => hash ^ item);
            }

            public override bool Equals(object obj)
            {
                return Equals(obj as MethodSignatureKey);
            }

            public bool Equals(MethodSignatureKey other)
            {
                return other != null && _TypeHashList.SequenceEqual(other._TypeHashList);
            }
        }

        /// <summary>
        /// Holds the interface, MethodInfo and compiled delegate for one argument-type list; each
        /// getter computes its value on first read and stores it for later calls.
        /// </summary>
        private sealed class MethodEntry
        {
            private readonly ContractMethod _Owner;
            /// <summary>
            /// Arguments of the first call with this signature, read only for their types when
            /// MethodInfo is first resolved.
            /// </summary>
            private readonly object[] _Args;
            private Type _ContractType;
            private MethodInfo _MethodInfo;
            private MethodHandler _MethodHandler;

            public Type ContractType => _ContractType ??
                (_ContractType = GetContractType(_Owner._ContractHolder));

            public MethodInfo MethodInfo => _MethodInfo ??
                (_MethodInfo = GetMethodInfo(ContractType, _Owner._MethodName, _Args));

            /// <summary>
            /// Reading this also resolves ContractType and MethodInfo, so the first Invoke bears
            /// the cost of reflection and expression compilation.
            /// </summary>
            public MethodHandler MethodHandler => _MethodHandler ??
                (_MethodHandler = CreateMethodHandler(ContractType, MethodInfo));

            public MethodEntry(ContractMethod owner, object[] args)
            {
                _Owner = owner;
                _Args = args;
            }

            /// <summary>
            /// Type.GetInterface matches an interface on the object's run-time type by the contract
            /// name; if none matches, ContractNotFoundException is thrown.
            /// </summary>
            private static Type GetContractType(ContractHolder contractHolder)
            {
                Type contractType = contractHolder.Contract.GetType();
                Type pluginContractType = contractType.GetInterface(contractHolder.ContractName);

                if (pluginContractType != null)
                    return pluginContractType;

                throw new ContractNotFoundException(
                    $"\"{contractHolder.ContractName}\" contract name with the required signature is not implemented by the \"{contractType.Name}\" contract object");
            }

            /// <summary>
            /// Both passes search the interface and every interface it inherits, because GetMethods
            /// on an interface does not return members of its base interfaces.
            /// </summary>
            private static MethodInfo GetMethodInfo(Type contractType, string methodName, object[] args)
            {
                // Look for the method by name and args
                var argTypes = args.Select(item => item?.GetType() ?? typeof(object)).ToArray();
                // With a null binder the default binder accepts parameters that can take the
                // argument types, such as a string argument for an object parameter; a null
                // argument is typed as object here, so it only fits object parameters in this
                // pass.
                var methodInfo = Enumerable.Repeat(contractType, 1)
                    .Concat(contractType.GetInterfaces())
                    .Select(item => item.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, null, argTypes, null))
                    .FirstOrDefault(item => item != null);

                // If not found, carry out relaxed type checking
                if (methodInfo == null)
                {
                    // Find the method by name
                    foreach (var item in Enumerable.Repeat(contractType, 1).Concat(contractType.GetInterfaces())
                        .SelectMany(type => type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                        .Where(method => method.Name == methodName))
                    {
                        // Get parameter list
                        var parameters = item.GetParameters();

                        // Make sure that the given arguments count match
                        if (parameters.Length == args.Length)
                        {
                            // Check that all parameter type can receive the argument
                            if (parameters.Zip(args, (param, arg) => new
                            {
                                TryType = param.ParameterType,
                                ArgType = arg?.GetType()
                            }).All(pair => (pair.TryType == pair.ArgType) || (pair.ArgType == null)))
                            {
                                // Found a good candidate
                                methodInfo = item;
                                // Example: Save(string, int) called with (null, 5) fails the first
                                // pass because object does not bind to string, but here null
                                // matches any parameter and Int32 equals int, so it is chosen; the
                                // relaxed pass needs exact type equality, so a derived-type
                                // argument only binds in the first pass.
                                break;
                            }
                        }
                    }

                    // Still sorry, just bail
                    if (methodInfo == null)
                        throw new ArgumentException($"Unable to find \"{methodName}\" with the particular signature for \"{contractType.Name}\"");
                }

                return methodInfo;
            }

            /// <summary>
            /// Compiles a delegate equivalent to (contract, args) =&gt;
            /// (object)((ContractType)contract).Method((P0)args[0], ..., (Pn)args[n]), so repeated
            /// calls avoid reflection-based invocation.
            /// </summary>
            private static MethodHandler CreateMethodHandler(Type contractType, MethodInfo methodInfo)
            {
                var parameters = methodInfo.GetParameters();
                var paramCount = parameters.Length;
                var contractExp = Expression.Parameter(typeof(object));
                var argsExp = Expression.Parameter(typeof(object[]));
                var argsItemExp = new Expression[paramCount];

                // Convert method arguments to method signature
                for (var i = 0; i < paramCount; i++)
                {
                    var paramType = parameters[i].ParameterType;

                    // Each argument is cast or unboxed to its declared parameter type; a value
                    // that does not convert raises InvalidCastException when the delegate runs.
                    argsItemExp[i] = Expression.Convert(
                        Expression.ArrayIndex(argsExp, Expression.Constant(i)), paramType);
                }

                // A non-void result is converted to object, which boxes value types; a void call
                // yields null.
                Expression callExp;

                // Is it void?
                if (methodInfo.ReturnType != typeof(void))
                {
                    // No, it returns a value
                    callExp = Expression.Convert(
                        Expression.Call(
                        Expression.Convert(contractExp, contractType), methodInfo, argsItemExp),
                        typeof(object));
                }
                else
                {
                    // A void call cannot be converted to object, so it sits in a block whose last
                    // expression, a null constant, becomes the delegate's result.
                    callExp = Expression.Block(
                        Expression.Call(
                        Expression.Convert(contractExp, contractType), methodInfo, argsItemExp),
                        Expression.Constant(null)
                        );
                }

                // Build lambda and compile to a method handler
                return Expression
                    .Lambda<MethodHandler>(callExp, contractExp, argsExp)
                    .Compile();
            }
        }

        /// <summary>
        /// Shape of every compiled handler; the contract is passed as object and cast to the
        /// interface inside the delegate.
        /// </summary>
        private delegate object MethodHandler(object contract, object[] args);
    }
}
