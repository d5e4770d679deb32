using Torritix.Enterprise.Client.Framework.Communication;
using RalveZa.Contract.ClientAnnunciator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;

namespace RalveZa.ClientAnnunciatorPlugin
{
    public sealed partial class ClientAnnunciator
    {
        #region Public Methods

        /// <summary>
        /// Signs the message with each registered client's key and dispatches it to that client's message listener.
        /// </summary>
        SendMessageResult IClientAnnunciator.SendMessage(Message message)
        {
            ClientPermission.DemandInternal();

            KeyValuePair<ClientDescriptor, RSACryptoServiceProvider>[] clients;

            lock (_ClientDescriptorMap)
            {
                clients = _ClientDescriptorMap.ToArray();
            }

            if (clients.Length == 0)
            {
                return SendMessageResult.NoListeners;
            }

            var result = SendMessageResult.Succeeded;

            foreach (var client in clients)
            {
                message.Sign(client.Value);

                var listener = new MessageListenerFactory(client.Key).Create();
                var channel = (ICommunicationObject)listener;

                try
                {
                    if (!listener.Dispatch(message))
                    {
                        _Logger.Error($"{client.Key} client failed to dispatch {message.GetType().Name}");
                        result = SendMessageResult.FailedToDispatchByClient;
                    }

                    channel.Close();
                }
                catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
                {
                    _Logger.Error($"{client.Key} client is not reachable", ex);
                    channel.Abort();
                    result = SendMessageResult.FailedToCommunicateToClient;
                }
            }

            return result;
        }

        #endregion Public Methods
    }
}
