using System;
using System.Linq;
using System.Reflection;

namespace RalveZa.Contract.ServiceProxy
{
    /// <summary>
    /// A generic base for a proxy object
    /// </summary>
    internal class Proxy<TInterface> where TInterface : IContract
    {
        private readonly Type _CallerContractType;
        private readonly Action<Type> _ActivateCallee;

        /// <summary>
        /// The actual callee contract instance
        /// </summary>
        protected TInterface CalleeContract { get; }

        /// <summary>
        /// There are no null checks here. A null activateCallee only fails when BeforeMethod
        /// invokes it.
        /// </summary>
        protected Proxy(Type callerContractType, TInterface calleeContract, Action<Type> activateCallee)
        {
            _CallerContractType = callerContractType;
            _ActivateCallee = activateCallee;
            CalleeContract = calleeContract;
        }

        /// <summary>
        /// Returns the state to hand to AfterMethod. Methods declared directly on IContract skip
        /// callee activation but still get a request context.
        /// </summary>
        protected object BeforeMethod(MethodInfo methodInfo)
        {
            // Some interfaces like TestInterface implement multiple interfaces. This means we can't assume
            // the contract attribute is on the same class as the method
            if (methodInfo.DeclaringType != typeof(IContract))
            {
                _ActivateCallee.Invoke(typeof(TInterface));
            }

            // Calling activate callee first guarentees the request context will have NOT said to cache the pipe connection
            // so the callee is notified of the next disconnect!
            return Torritix.Enterprise.Client.Framework.Communication.RequestContext.Create(_CallerContractType);
        }

        /// <summary>
        /// A null or non-disposable state is accepted and nothing happens.
        /// </summary>
        protected void AfterMethod(object state)
        {
            // using a variable will invoke disposable when the method ends the desired RequestContext will be set
            (state as IDisposable)?.Dispose();
        }

        protected MethodInfo GetMethodInfo(Type contractType, string methodName, params Type[] parameterTypeArray)
        {
            // Type.GetMethod on an interface does not search inherited interfaces. The contract is
            // therefore tried first, then each of its base interfaces, and the first exact
            // parameter match wins.
            var result =
                new Type[] { contractType }.Concat(contractType.GetInterfaces()).Select(item => item.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public, null,
                    parameterTypeArray, null)).FirstOrDefault(item => item != null);
            if (result == null)
                throw new ArgumentException($"Unable to find \"{methodName}\" with the particular signature for \"{contractType.Name}\"");
            return result;
        }
    }
}
