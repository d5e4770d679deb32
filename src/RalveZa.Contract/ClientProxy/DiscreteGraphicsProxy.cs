/*
 * Implements IDiscreteGraphics with only the two common members. OnUserAction forwards its
 * ActionInfo through Execute without a result, and GetPluginState returns
 * Execute<PluginStateInfo>. The constructor simply hands its two arguments to the
 * Proxy<IDiscreteGraphics> base.
 */
using RalveZa.Contract.Common;
using RalveZa.Contract.DiscreteGraphics;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class DiscreteGraphicsProxy : Proxy<IDiscreteGraphics>, IDiscreteGraphics
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public DiscreteGraphicsProxy(ClientInfo clientInfo, ICommandRouter commandRouter)
            : base(clientInfo, commandRouter)
        {
        }

        #endregion Constructor

        #region IDiscreteGraphics

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }

        #endregion IDiscreteGraphics
    }
}
