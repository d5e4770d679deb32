/*
 * Forwards IBatteryExtender's two calls, a user action and a plugin-state query, to the command
 * router under the contract name "IBatteryExtender" through the base Proxy helpers, and holds no
 * state itself.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.BatteryExtender;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class BatteryExtenderProxy : Proxy<IBatteryExtender>, IBatteryExtender
    {
        public BatteryExtenderProxy(ClientInfo clientInfo, ICommandRouter commandRouter) : base(clientInfo, commandRouter) { }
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
