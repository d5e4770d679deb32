/*
 * Relays IDynamicCharge calls to the command router, tagged with the contract name
 * "IDynamicCharge". It passes user actions without waiting for a value and casts the plugin-state
 * reply to PluginStateInfo.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.DynamicCharge;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class DynamicChargeProxy : Proxy<IDynamicCharge>, IDynamicCharge
    {
        public DynamicChargeProxy(ClientInfo clientInfo, ICommandRouter commandRouter) : base(clientInfo, commandRouter) { }
        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }
    }
}
