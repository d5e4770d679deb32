/*
 * Implements IBiosAlert with just OnUserAction and GetPluginState. Each one hands its nameof name,
 * plus the ActionInfo where there is one, to the inherited Execute. The constructor passes its
 * ClientInfo and router straight to Proxy<IBiosAlert>.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.BiosAlert;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class BiosAlertProxy : Proxy<IBiosAlert>, IBiosAlert
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public BiosAlertProxy(ClientInfo clientInfo, ICommandRouter commandRouter)
            : base(clientInfo, commandRouter)
        {
        }

        #endregion Constructor

        #region IBiosAlert

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }
        #endregion IBiosAlert
    }
}
