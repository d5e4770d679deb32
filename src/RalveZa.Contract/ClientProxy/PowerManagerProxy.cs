/*
 * Implements IPowerManager through the Proxy<IPowerManager> base. A plan name is looked up by
 * passing it, with the method's nameof name, to Execute<Guid>, and the two shared members forward
 * in the same way.
 */
using System;
using RalveZa.Contract.Common;
using RalveZa.Contract.PowerManager;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class PowerManagerProxy : Proxy<IPowerManager>, IPowerManager
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public PowerManagerProxy(ClientInfo clientInfo, ICommandRouter commandRouter)
            : base(clientInfo, commandRouter)
        {
        }

        #endregion Constructor

        #region IPowerManager

        public Guid GetPowerPlanGuidByName(string powerPlanName)
        {
            // Guid is a value type, so Execute<Guid> always yields a Guid here and never null.
            return Execute<Guid>(nameof(GetPowerPlanGuidByName), powerPlanName);
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }

        #endregion IPowerManager
    }
}
