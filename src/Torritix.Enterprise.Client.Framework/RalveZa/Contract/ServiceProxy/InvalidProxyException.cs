using System;

namespace RalveZa.Contract.ServiceProxy
{
    /// <summary>
    /// Exception that is thrown when a Proxy lacks the expected constructor
    /// </summary>
    public class InvalidProxyException : Exception
    {
        public InvalidProxyException()
        {
        }

        /// <summary>
        /// Thrown by ContractProxyManager.CreateProxy when a proxy has no public (Type, contract,
        /// Action&lt;Type&gt;) constructor.
        /// </summary>
        public InvalidProxyException(string message) : base(message)
        {
        }

        public InvalidProxyException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
