/*
 * Routes the IMemoryPerformance calls through the inherited Execute helpers, so each call becomes
 * a router request for "IMemoryPerformance" plus the method name and its boxed arguments.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.MemoryPerformance;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class MemoryPerformanceProxy : Proxy<IMemoryPerformance>, IMemoryPerformance
    {
        public MemoryPerformanceProxy(ClientInfo clientInfo, ICommandRouter commandRouter) : base(clientInfo, commandRouter) { }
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
