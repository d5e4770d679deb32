/*
 * Builds one channel factory per client descriptor, aimed at the address that Configuration
 * resolves from the descriptor's Data, and then produces IMessageListener proxies from it on
 * demand.
 */
using Torritix.Obviria.ServiceModel.Description;
using Torritix.Client.Framework;
using RalveZa.Communication;
using RalveZa.Contract;
using RalveZa.Contract.ClientAnnunciator;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace RalveZa.ClientAnnunciatorPlugin
{
    internal sealed class MessageListenerFactory
    {
        #region Private Fields

        private readonly ChannelFactory<IMessageListener> _ChannelFactory;

        #endregion Private Fields

        #region Public Methods

        public MessageListenerFactory(ClientDescriptor clientDescriptor)
        {
            var endpointAddress = Configuration.GetEndpointAddress(clientDescriptor.Data);

            _ChannelFactory = new ChannelFactory<IMessageListener>(Configuration.Binding, new EndpointAddress(endpointAddress));
            // Behaviors are added here, before any channel is created, because WCF fixes the
            // endpoint description once the factory opens.
            _ChannelFactory.Endpoint.EndpointBehaviors.Add(new GlobalDataContractResolverBehavior());
            _ChannelFactory.Endpoint.EndpointBehaviors.Add(new GlobalErrorHandlerBehavior());
            _ChannelFactory.Endpoint.EndpointBehaviors.Add(new DevelopmentBehavior(false, new Torritix.Obviria.ServiceModel.Description.DevelopmentMode(false)));
        }

        public IMessageListener Create()
        {
            // Each call returns a new proxy that shares this factory's binding, address and
            // behaviors.
            return _ChannelFactory.CreateChannel();
        }

        #endregion Public Methods
    }
}
