/*
 * Exception types thrown by ContractProxyManager.CreateProxy: InvalidProxyException when a found
 * proxy lacks the public (ClientInfo, ICommandRouter) constructor, and ProxyNotFoundException when
 * no proxy is registered for the requested contract type.
 */
using System;

namespace RalveZa.Contract.ClientProxy
{
    public class InvalidProxyException : Exception
    {
        public InvalidProxyException() { }

        public InvalidProxyException(string message) : base(message) { }

        public InvalidProxyException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class ProxyNotFoundException : Exception
    {
        public ProxyNotFoundException() { }

        public ProxyNotFoundException(string message) : base(message) { }

        public ProxyNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
