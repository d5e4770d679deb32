using System;

namespace RalveZa.Contract.ServiceProxy
{
    /// <summary>
    /// Exception that is thrown when a Proxy is not found to invoke a Contract
    /// </summary>
    public class ProxyNotFoundException : Exception
    {
        public ProxyNotFoundException()
        {
        }

        /// <summary>
        /// Thrown by ContractProxyManager.CreateProxy when no scanned proxy class maps to the
        /// requested contract type.
        /// </summary>
        public ProxyNotFoundException(string message) : base(message)
        {
        }

        public ProxyNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
