/*
 * Routes IProximitySensor calls to the command router under "IProximitySensor". Two of its methods
 * return nothing, so the router's replies to those are dropped; the other two cast the reply to
 * bool or PluginStateInfo.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.ProximitySensor;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class ProximitySensorProxy : Proxy<IProximitySensor>, IProximitySensor
    {
        public ProximitySensorProxy(ClientInfo clientInfo, ICommandRouter commandRouter) : base(clientInfo, commandRouter) { }
        public void SetOnboardingCompletionStatus(bool value)
        {
            // The flag is sent boxed as the only array entry.
            Execute(nameof(SetOnboardingCompletionStatus), value);
        }

        public bool IsCVFPlatform()
        {
            // A null reply cannot unbox to bool and throws NullReferenceException.
            return Execute<bool>(nameof(IsCVFPlatform));
        }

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
