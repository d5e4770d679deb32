/*
 * Guard checks that operations call before doing their work. Each one reads the current thread's
 * context through RequestContext and throws when the caller does not qualify.
 */
using System;

namespace Torritix.Enterprise.Client.Framework.Communication
{
    public static class ClientPermission
    {
        /// <summary>
        /// Only external contexts are restricted here, so an internal or undefined context passes
        /// whatever level is demanded. Levels compare by enum order: demanding User rejects Guest
        /// but accepts PowerUser or Administrator.
        /// </summary>
        public static void Demand(ClientPermissionLevel level)
        {
            ExternalRequestContext context;
            if (RequestContext.IsExternal(out context) && context.PermissionLevel < level)
            {
                throw new UnauthorizedAccessException("Client permission level is lower than the demanded level for the requested operation");
            }
        }

        public static void DemandInternal()
        {
            InternalRequestContext context;
            if (!RequestContext.IsInternal(out context))
            {
                throw AllowedInternalClientsOnlyException.Create();
            }
        }

        public static void DemandExternal()
        {
            ExternalRequestContext context;
            if (!RequestContext.IsExternal(out context))
            {
                throw AllowedExternalClientsOnlyException.Create();
            }
        }
    }
}
