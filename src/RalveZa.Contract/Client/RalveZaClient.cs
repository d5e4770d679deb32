using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Torritix.Obviria.ServiceModel.Description;
using RalveZa.Communication;
using RalveZa.Contract;
using RalveZa.Contract.ClientProxy;

namespace RalveZa.Client
{
    /// <summary>
    /// A client of the RalveZa service: contract proxies whose calls cross to the service's command router.
    /// </summary>
    public sealed class RalveZaClient
    {
        private readonly ChannelFactory<ICommandRouter> _ChannelFactory;

        /// <summary>
        /// Creates a client of the command router at <c>&lt;scheme&gt;://localhost/&lt;endpointPath&gt;</c>.
        /// </summary>
        /// <param name="endpointPath">Path of the command router endpoint</param>
        /// <param name="developmentMode">Whether faults are to carry the details of exceptions</param>
        public RalveZaClient(string endpointPath, bool developmentMode)
        {
            Binding binding = Configuration.Binding;
            Uri endpointAddress = new UriBuilder(binding.Scheme, "localhost") { Path = endpointPath }.Uri;

            _ChannelFactory = new ChannelFactory<ICommandRouter>(binding, new EndpointAddress(endpointAddress));
            _ChannelFactory.Endpoint.EndpointBehaviors.Add(new GlobalDataContractResolverBehavior());
            _ChannelFactory.Endpoint.EndpointBehaviors.Add(new GlobalErrorHandlerBehavior());
            _ChannelFactory.Endpoint.EndpointBehaviors.Add(new DevelopmentBehavior(false, new DevelopmentMode(developmentMode)));
        }

        public T Create<T>(ClientInfo clientInfo) where T : IContract
        {
            return (T)Create(clientInfo, typeof(T));
        }

        public object Create(ClientInfo clientInfo, Type contractType)
        {
            return ContractProxyManager.CreateProxy(contractType, clientInfo, _ChannelFactory.CreateChannel());
        }
    }
}
