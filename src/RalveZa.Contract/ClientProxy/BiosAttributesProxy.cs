/*
 * Implements IBiosAttributes with two forwarding members. OnUserAction calls the resultless
 * Execute with its ActionInfo, and GetPluginState returns Execute<PluginStateInfo> under its own
 * nameof name. Construction only hands ClientInfo and ICommandRouter to the Proxy<IBiosAttributes>
 * base.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.BiosAttributes;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class BiosAttributesProxy : Proxy<IBiosAttributes>, IBiosAttributes
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public BiosAttributesProxy(ClientInfo clientInfo, ICommandRouter commandRouter)
            : base(clientInfo, commandRouter)
        {
        }

        #endregion Constructor

        #region IBiosAttributes

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }
        #endregion IBiosAttributes
    }
}
