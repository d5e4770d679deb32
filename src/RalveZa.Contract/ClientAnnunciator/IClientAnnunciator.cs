namespace RalveZa.Contract.ClientAnnunciator
{
    /// <summary>
    /// Result of sending a message.
    /// </summary>
    public enum SendMessageResult
    {
        /// <summary>
        /// Succeeded.
        /// </summary>
        Succeeded,

        /// <summary>
        /// Failed. No listeners.
        /// </summary>
        NoListeners,

        /// <summary>
        /// Failed. Failed to dispatch message by client.
        /// </summary>
        FailedToDispatchByClient,

        /// <summary>
        /// Failed. Failed to communicate to client.
        /// </summary>
        FailedToCommunicateToClient
    };

    /// <summary>
    /// IClientAnnunciator contract interface
    /// </summary>
    public interface IClientAnnunciator : IContract
    {
        /// <summary>
        /// Registers the client as a listener of message reports and dispatching.
        /// </summary>
        /// <param name="descriptor">The client descriptor.</param>
        /// <returns>The connection context.</returns>
        ConnectionContext RegisterClient(ClientDescriptor descriptor);

        /// <summary>
        /// Unregisters client from being a listener of message reports and dispatching.
        /// </summary>
        /// <param name="descriptor">The client descriptor.</param>
        /// <returns>True, if the client had successfully registered earlier.</returns>
        bool UnregisterClient(ClientDescriptor descriptor);

        /// <summary>
        /// Returns whether at least one listener exists.
        /// </summary>
        /// <returns>True, if listeners exist.</returns>
        bool ListenersExist();

        /// <summary>
        /// Send a message to all listeners.
        /// </summary>
        /// <param name="message">The message to send.</param>
        /// <returns>The result.</returns>
        SendMessageResult SendMessage(Message message);
    }
}
