/*
 * Implements IClientAnnunciator by forwarding each call to the inherited Execute under its nameof
 * name. Registration, unregistration, the listener check and message sending each return the value
 * that Execute<T> yields for their declared type. The shared members OnUserAction and
 * GetPluginState follow the same pattern.
 */
using RalveZa.Contract.ClientAnnunciator;
using RalveZa.Contract.Common;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class ClientAnnunciatorProxy : Proxy<IClientAnnunciator>, IClientAnnunciator
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ClientAnnunciatorProxy(ClientInfo clientInfo, ICommandRouter commandRouter)
            : base(clientInfo, commandRouter)
        {
        }

        #endregion Constructor

        #region IClientAnnunciator

        public ConnectionContext RegisterClient(ClientDescriptor descriptor)
        {
            // The descriptor is the only argument, and the ConnectionContext result type is fixed
            // by the type argument given to Execute.
            return Execute<ConnectionContext>(nameof(RegisterClient), descriptor);
        }

        public bool UnregisterClient(ClientDescriptor descriptor)
        {
            // Unlike OnUserAction, unregistering returns the bool from Execute<bool> instead of
            // discarding any result.
            return Execute<bool>(nameof(UnregisterClient), descriptor);
        }

        public bool ListenersExist()
        {
            return Execute<bool>(nameof(ListenersExist));
        }

        public SendMessageResult SendMessage(Message message)
        {
            // The Message goes through as a single argument, and the outcome comes back typed as
            // SendMessageResult.
            return Execute<SendMessageResult>(nameof(SendMessage), message);
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }

        #endregion IClientAnnunciator
    }
}
