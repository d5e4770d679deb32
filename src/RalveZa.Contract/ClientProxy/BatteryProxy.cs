/*
 * Implements IBattery with the two members every proxy here shares. OnUserAction forwards its
 * ActionInfo to Execute and expects no result, while GetPluginState asks Execute<PluginStateInfo>
 * for a value. The constructor arguments pass unchanged to the Proxy<IBattery> base.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.Battery;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class BatteryProxy : Proxy<IBattery>, IBattery
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public BatteryProxy(ClientInfo clientInfo, ICommandRouter commandRouter)
            : base(clientInfo, commandRouter)
        {
        }

        #endregion Constructor

        #region IBattery

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }
        #endregion IBattery
    }
}
