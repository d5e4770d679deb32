using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;


namespace Torritix.Obviria.ServiceModel.Description
{
    /// <summary>
    ///     Sends the details of exceptions in faults when asked to or when in development mode.
    /// </summary>
    public sealed class DevelopmentBehavior : IEndpointBehavior
    {

        readonly bool _IncludeExceptionDetailInFaults;
        readonly DevelopmentMode _DevelopmentMode;

        public DevelopmentBehavior(bool includeExceptionDetailInFaults, DevelopmentMode developmentMode)
        {

            _IncludeExceptionDetailInFaults = includeExceptionDetailInFaults;
            _DevelopmentMode = developmentMode;

        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {

            if (_IncludeExceptionDetailInFaults || _DevelopmentMode.IsEnabled)
            {

                endpointDispatcher.ChannelDispatcher.IncludeExceptionDetailInFaults = true;

            }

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
