/*
 * Finds the contract proxies in this assembly once, during type initialization, and then creates
 * instances of them on request. The static constructor scans for sealed, non-public classes whose
 * direct base is Proxy<T>, where T is an interface that inherits IContract, and maps each T to its
 * class. The first time a contract is requested, CreateProxy compiles that class's constructor
 * into a delegate and caches it in a concurrent dictionary. Later requests reuse the delegate and
 * skip reflection, and every call returns a fresh proxy.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace RalveZa.Contract.ClientProxy
{
    public static class ContractProxyManager
    {
        /// <summary>
        /// Pairs a contract interface with the proxy class found for it; it serves only to build
        /// _ContractProxyMap.
        /// </summary>
        private sealed class ProxyInfo
        {
            public Type ContractType { get; set; }

            public Type ProxyType { get; set; }
        }

        private static readonly List<ProxyInfo> _ProxyInfoList;
        private static readonly Dictionary<Type, Type> _ContractProxyMap;

        private delegate object CreateProxyHandler(ClientInfo clientInfo, ICommandRouter commandRouter);
        /// <summary>
        /// Grows lazily as contracts are requested. Failed lookups are not stored, so an unknown or
        /// malformed contract throws again on every call.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, CreateProxyHandler> _CreateProxyMap;

        static ContractProxyManager()
        {
            _ProxyInfoList = Assembly.GetExecutingAssembly()
                .GetTypes()
                .Where(item =>
                {
                    // IsNotPublic is true only for top-level internal types; nested types report
                    // false, so a proxy declared inside another class is not found.
                    if (item.IsNotPublic && item.IsSealed)
                    {
                        Type baseType;
                        // Only the direct base class is examined, so a class deriving from another
                        // proxy does not qualify.
                        if ((baseType = item.BaseType) is object && baseType.IsGenericType
                            && baseType.GetGenericTypeDefinition() == typeof(Proxy<>))
                        {
                            Type[] genericArgumentTypes;
                            if ((genericArgumentTypes = baseType.GetGenericArguments()).Length == 1)
                            {
                                Type contractType;
                                if ((contractType = genericArgumentTypes[0]).IsInterface)
                                {
                                    // GetInterfaces includes inherited interfaces, so the contract
                                    // may reach IContract through an intermediate interface.
                                    return contractType.GetInterfaces()
                                        .Any(subItem => subItem == typeof(IContract));
                                }
                            }
                        }
                    }

                    return false;
                })
                .Select(item =>
                {
                    Type baseType = item.BaseType;
                    var genericArgumentTypes = baseType.GetGenericArguments();
                    var contractType = genericArgumentTypes[0];

                    return new ProxyInfo
                    {
                        ContractType = contractType,
                        ProxyType = item
                    };
                })
                .ToList();

            // ToDictionary throws on a repeated key. If two proxies target the same contract, the
            // static constructor fails and every later use of this class throws
            // TypeInitializationException.
            _ContractProxyMap = _ProxyInfoList.ToDictionary(item => item.ContractType, item => item.ProxyType);
            _CreateProxyMap = new ConcurrentDictionary<Type, CreateProxyHandler>();
        }

        public static T CreateProxy<T>(ClientInfo clientInfo, ICommandRouter commandRouter)
            where T : IContract
        {
            // Example: CreateProxy<IToast>(info, router) looks up typeof(IToast), finds ToastProxy
            // and returns a new ToastProxy bound to info and router.
            return (T)CreateProxy(typeof(T), clientInfo, commandRouter);
        }

        public static IContract CreateProxy(Type contractType, ClientInfo clientInfo, ICommandRouter commandRouter)
        {
            // The key must be the contract interface itself; passing a proxy class or an interface
            // derived from the contract finds no entry.
            if (!_CreateProxyMap.TryGetValue(contractType, out CreateProxyHandler createProxyHandler))
            {
                if (_ContractProxyMap.TryGetValue(contractType, out Type proxyType))
                {
                    // GetConstructor with a type array returns only public instance constructors,
                    // so the protected base constructor never matches.
                    ConstructorInfo constructorInfo = proxyType.GetConstructor(new Type[] { typeof(ClientInfo), typeof(ICommandRouter) });
                    if (constructorInfo != null)
                    {
                        ParameterExpression clientInfoParameter = Expression.Parameter(typeof(ClientInfo), "ClientInfo");
                        ParameterExpression commandRouterParameter = Expression.Parameter(typeof(ICommandRouter), "ICommandRouter");

                        NewExpression newExpression = Expression.New(constructorInfo, clientInfoParameter, commandRouterParameter);

                        // The compiled delegate amounts to (c, r) => (IContract)new ProxyType(c,
                        // r). If two threads race here, both compile, TryAdd keeps the first
                        // delegate, and each thread still uses the one it built.
                        _CreateProxyMap.TryAdd(contractType, createProxyHandler = Expression.Lambda<CreateProxyHandler>(Expression.Convert(newExpression, typeof(IContract)), clientInfoParameter, commandRouterParameter).Compile());
                    }
                    else
                    {
                        throw new InvalidProxyException($"Contract proxy must implement a constructor with ClientInfo and ICommandRouter arguments");
                    }
                }
                else
                {
                    throw new ProxyNotFoundException($"Unable to find a proxy for \"{contractType.Name}\" contract name");
                }
            }

            return (IContract)createProxyHandler(clientInfo, commandRouter);
        }
    }
}
