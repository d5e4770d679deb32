/*
 * Hosts the command router as a WCF service on the local machine. The constructor wraps one router
 * instance in a ServiceHost, Open adds the endpoint with its behaviors and starts listening, and
 * Close shuts the host down. A closed ServiceHost cannot be reopened, so calling Open again after
 * Close needs a new CommandRouterHost.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Torritix.Obviria.Logger;
using Torritix.Obviria.ServiceModel.Description;
using Torritix.Client.Framework.Agent;
using RalveZa.Communication;
using RalveZa.Contract;

namespace RalveZa.CommandRouter
{
    public sealed class CommandRouterHost
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(CommandRouterHost));

        private readonly ServiceHost _ServiceHost;
        private readonly string _EndpointPath;

        public CommandRouterHost(IAgent agent, string endpointPath = "CommandRouter", bool activatePriorCall = true)
        {
            _ServiceHost = new ServiceHost(new CommandRouter(agent, activatePriorCall));
            _EndpointPath = endpointPath;
        }

        public void Open()
        {
            // Build endpoint
            var binding = Configuration.Binding;
            var endpointAddress = new UriBuilder(binding.Scheme, "localhost") { Path = _EndpointPath }.Uri;
            var endpoint = _ServiceHost.AddServiceEndpoint(typeof(ICommandRouter), binding, endpointAddress);

            var developmentMode = new DevelopmentMode(true);

            // Behaviors are added before Open because WCF applies endpoint behaviors when the host
            // opens.
            endpoint.EndpointBehaviors.Add(new GlobalDataContractResolverBehavior());
            endpoint.EndpointBehaviors.Add(new GlobalErrorHandlerBehavior());
            endpoint.EndpointBehaviors.Add(new DevelopmentBehavior(false, developmentMode));

            // Open listener
            _ServiceHost.Open();

            _Logger.Info("CommandRouter listener opened");
        }

        public void Close()
        {
            _ServiceHost.Close();
        }
    }
}
