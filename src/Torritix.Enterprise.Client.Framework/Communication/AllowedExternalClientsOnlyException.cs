/*
 * Exception type for operations limited to external callers. ClientPermission.DemandExternal
 * throws it through Create when the current thread's request context is not an
 * ExternalRequestContext.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Torritix.Enterprise.Client.Framework.Communication
{
    [ExcludeFromCodeCoverage]
    public sealed class AllowedExternalClientsOnlyException : Exception
    {
        public AllowedExternalClientsOnlyException() { }

        public AllowedExternalClientsOnlyException(String message)
            : base(message) { }

        public AllowedExternalClientsOnlyException(String message, Exception innerException)
            : base(message, innerException) { }

        /// <summary>
        /// Builds the instance with the fixed message that DemandExternal relies on.
        /// </summary>
        public static AllowedExternalClientsOnlyException Create()
        {
            return new AllowedExternalClientsOnlyException("The operation is expected to be called only by external clients");
        }
    }
}
