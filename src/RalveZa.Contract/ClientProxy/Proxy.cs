/*
 * Base class of the contract proxies. It stores the caller's client info and command router and
 * turns each call into a router request keyed by the contract interface's simple type name, such
 * as "IToast", and the method name.
 */
namespace RalveZa.Contract.ClientProxy
{
    internal class Proxy<TInterface> where TInterface : IContract
    {
        private readonly ClientInfo _ClientInfo;
        private readonly ICommandRouter _CommandRouter;

        protected Proxy(ClientInfo clientInfo, ICommandRouter commandRouter)
        {
            _ClientInfo = clientInfo;
            _CommandRouter = commandRouter;
        }

        protected T Execute<T>(string methodName, params object[] args)
        {
            // The reply must be a T or, for reference types, null; for a value type such as bool,
            // a null reply throws NullReferenceException on unboxing.
            return (T)_CommandRouter.Execute(_ClientInfo, typeof(TInterface).Name, methodName, args);
        }

        protected void Execute(string methodName, params object[] args)
        {
            _CommandRouter.Execute(_ClientInfo, typeof(TInterface).Name, methodName, args);
        }
    }
}
