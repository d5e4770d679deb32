/*
 * Exception type for operations limited to internal callers. ClientPermission.DemandInternal
 * throws it through Create when the current thread's request context is not an
 * InternalRequestContext.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Torritix.Enterprise.Client.Framework.Communication
{
    [ExcludeFromCodeCoverage]
    public sealed class AllowedInternalClientsOnlyException : Exception
    {
        public AllowedInternalClientsOnlyException() { }

        public AllowedInternalClientsOnlyException(String message)
            : base(message) { }

        public AllowedInternalClientsOnlyException(String message, Exception innerException)
            : base(message, innerException) { }

        /// <summary>
        /// Builds the instance with the fixed message that DemandInternal relies on.
        /// </summary>
        public static AllowedInternalClientsOnlyException Create()
        {
            return new AllowedInternalClientsOnlyException("The operation is expected to be called only by internal clients");
        }
    }
}
