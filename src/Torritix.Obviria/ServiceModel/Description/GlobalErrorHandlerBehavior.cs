using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;


namespace Torritix.Obviria.ServiceModel.Description
{
    /// <summary>
    ///     Adds the <see cref="GlobalErrorHandler" /> to the service side of the endpoint.
    /// </summary>
    public sealed class GlobalErrorHandlerBehavior : IEndpointBehavior
    {

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {

            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new GlobalErrorHandler());

        }

        public void Validate(ServiceEndpoint endpoint)
        {

        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {

        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {

        }

    }

}
