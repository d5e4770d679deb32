/*
 * Forwards ITelemetry calls to the command router as requests for "ITelemetry". Send passes one
 * Event object through, and SendConfigPolicyEvent passes no arguments; both expect a boxed bool in
 * reply.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.Telemetry;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class TelemetryProxy : Proxy<ITelemetry>, ITelemetry
    {
        public TelemetryProxy(ClientInfo clientInfo, ICommandRouter commandRouter) : base(clientInfo, commandRouter) { }
        public bool Send(Event @event)
        {
            // @event escapes the keyword so it can serve as a parameter name; the Event object is
            // sent as the single array entry.
            return Execute<bool>(nameof(Send), @event);
        }

        public bool SendConfigPolicyEvent()
        {
            return Execute<bool>(nameof(SendConfigPolicyEvent));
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
