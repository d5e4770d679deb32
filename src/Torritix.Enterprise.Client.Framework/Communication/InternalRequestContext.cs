/*
 * Context installed by RequestContext.Create(Type). It records the contract type, and it is the
 * context that ClientPermission.DemandInternal accepts.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Communication
{
    public sealed class InternalRequestContext : IRequestContext
    {
        public Type ContractType { get; }

        internal InternalRequestContext(Type contractType)
        {
            ContractType = contractType;
        }
    }
}
