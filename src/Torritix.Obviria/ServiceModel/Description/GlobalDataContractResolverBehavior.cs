using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;


namespace Torritix.Obviria.ServiceModel.Description
{
    /// <summary>
    ///     Gives every operation of the endpoint the <see cref="GlobalDataContractResolver" />, so that
    ///     <see cref="object" /> and <see cref="object" />[] arguments and results carry contract types.
    /// </summary>
    public sealed class GlobalDataContractResolverBehavior : IEndpointBehavior
    {

        /// <summary>
        ///     Done at validation: Mono builds the message formatters before it applies endpoint behaviours.
        /// </summary>
        public void Validate(ServiceEndpoint endpoint)
        {

            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {

                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new GlobalDataContractSerializerOperationBehavior(operation));

            }

        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {

        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {

        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {

        }

    }

}
