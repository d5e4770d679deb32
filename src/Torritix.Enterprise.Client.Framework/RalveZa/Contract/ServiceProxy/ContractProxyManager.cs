using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace RalveZa.Contract.ServiceProxy
{
    /// <summary>
    /// Creates proxies that route calls from a caller contract to a callee contract
    /// </summary>
    public static class ContractProxyManager
    {
        /// <summary>
        /// Holder object for combining an input contract type to the required concrete proxy type to create
        /// </summary>
        private sealed class ProxyInfo
        {
            /// <summary>
            /// Interface type that has an implementation
            /// </summary>
            public Type ContractType { get; set; }

            /// <summary>
            /// Concrete implementation of the interface type
            /// </summary>
            public Type ProxyType { get; set; }
        }

        /// <summary>
        /// Delegate for creating a proxy for a concrete contract. There is no reason to use reflection every time for contract
        /// creating, so the constructor is only located and compiled once
        /// </summary>
        private delegate object CreateProxyHandler(Type callerContractType, IContract calleeContract, Action<Type> activateCallee);

        /// <summary>
        /// Complete list of all the proxy types obtained from this assembly
        /// </summary>
        private static readonly List<ProxyInfo> _ProxyInfoList;

        /// <summary>
        /// A map between the contract type and the proxy type
        /// </summary>
        private static readonly Dictionary<Type, Type> _ContractProxyMap;

        /// <summary>
        /// A map between the contract type and the compiled creation handler to bypass reflection every time a contract type is requested
        /// </summary>
        private static readonly ConcurrentDictionary<Type, CreateProxyHandler> _CreateProxyMap;

        /// <summary>
        /// Static ctor
        /// </summary>
        static ContractProxyManager()
        {
            // Scan the executing assembly for all classes to locate proxy implementations of IContract
            _ProxyInfoList = Assembly.GetExecutingAssembly().GetTypes()
                                    .Where(item =>
                                    {
                                        // Only top-level internal sealed classes qualify, because
                                        // IsNotPublic is false for every nested type. A proxy
                                        // nested inside another class is never found.
                                        if (item.IsNotPublic && item.IsSealed)
                                        {
                                            var baseType = item.BaseType;
                                            if (baseType != null)
                                            {
                                                // Only the direct base type is checked. A class that
                                                // derives from another proxy class, rather than from
                                                // Proxy<T> itself, is skipped.
                                                if (baseType.IsGenericType && baseType.GetGenericTypeDefinition() == typeof(Proxy<>))
                                                {
                                                    var genericArgumentTypes = baseType.GetGenericArguments();
                                                    if (genericArgumentTypes.Length == 1)
                                                    {
                                                        var contractType = baseType.GetGenericArguments().FirstOrDefault();
                                                        if (contractType != null)
                                                        {
                                                            // The contract must be an interface that inherits
                                                            // IContract. GetInterfaces does not list the type
                                                            // itself, so Proxy<IContract> is skipped.
                                                            if (contractType.IsInterface)
                                                            {
                                                                return contractType.GetInterfaces().Any(subItem => subItem == typeof(IContract));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        return false;
                                    })
                                    .Select(item =>
                                    {
                                        // The filter already required exactly one generic
                                        // argument, so First cannot throw here.
                                        var genericArgumentType = item.BaseType.GetGenericArguments().First();
                                        return new ProxyInfo()
                                        {
                                            ContractType = genericArgumentType,
                                            ProxyType = item
                                        };
                                    }).ToList();

            // Two proxies for the same contract make ToDictionary throw. The static constructor
            // then fails, and every later use of ContractProxyManager throws
            // TypeInitializationException.
            _ContractProxyMap = _ProxyInfoList.ToDictionary(item => item.ContractType, item => item.ProxyType);
            // Filled lazily by CreateProxy, so only contracts that have been requested get a
            // compiled handler.
            _CreateProxyMap = new ConcurrentDictionary<Type, CreateProxyHandler>();
        }

        /// <summary>
        /// Create a proxy using the requested contract type for the calleeContract and the caller contract type
        /// </summary>
        public static T CreateProxy<T>(Type callerContractType,
                                       T calleeContract, Action<Type> activateCallee) where T : IContract
        {
            // The cast back to T relies on the proxy class also implementing its contract
            // interface, which the scan does not check.
            return (T)CreateProxy(typeof(T), callerContractType, calleeContract as IContract, activateCallee);
        }


        /// <summary>
        /// Throws ProxyNotFoundException when no scanned proxy exists for the contract, and
        /// InvalidProxyException when the constructor is missing. Failures are not cached, so each
        /// later call repeats the lookup and throws again.
        /// </summary>
        public static IContract CreateProxy(Type contractType, Type callerContractType,
            IContract calleeContract, Action<Type> activateCallee)
        {
            CreateProxyHandler createHandler;
            // Two threads may both miss here and both compile. TryAdd keeps the first delegate,
            // and each caller uses its own equivalent one.
            if (!_CreateProxyMap.TryGetValue(contractType, out createHandler))
            {
                Type proxyType;
                if (_ContractProxyMap.TryGetValue(contractType, out proxyType))
                {
                    // Locate the constructor taking (Type, contract, Action<Type>)
                    var constructInfo = proxyType.GetConstructor(new Type[] { typeof(Type), contractType, typeof(Action<Type>) });
                    // GetConstructor only finds public instance constructors, so an internal
                    // constructor also ends up here as null.
                    if (constructInfo != null)
                    {
                        var paramCallerContractType = Expression.Parameter(typeof(Type), "CallerContractType");
                        // The handler takes the callee as IContract. The Convert below casts it to
                        // contractType at call time, so a callee that lacks that interface throws
                        // InvalidCastException, while null passes through.
                        var paramCalleeContract = Expression.Parameter(typeof(IContract), "CalleeContract");
                        var paramActivateCallee = Expression.Parameter(typeof(Action<Type>), "ActivateCallee");
                        _CreateProxyMap.TryAdd(contractType, createHandler =
                            Expression.Lambda<CreateProxyHandler>(Expression.Convert(Expression.New(constructInfo, paramCallerContractType,
                                                                                        Expression.Convert(paramCalleeContract, contractType),
                                                                                        paramActivateCallee), typeof(IContract)),
                                                                                        paramCallerContractType, paramCalleeContract, paramActivateCallee).Compile());
                    }
                    else
                    {
                        throw new InvalidProxyException("Contract proxy must implement a constructor with caller contract type, callee contract and activate callee delegate arguments");
                    }
                }
                else
                {
                    throw new ProxyNotFoundException($"Unable to find a proxy for \"{contractType.Name}\" contract name");
                }
            }

            return (IContract)createHandler(callerContractType, calleeContract, activateCallee);
        }
    }
}
