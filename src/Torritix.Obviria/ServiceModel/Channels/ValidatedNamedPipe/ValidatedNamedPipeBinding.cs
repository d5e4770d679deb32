using System.ServiceModel;
using System.ServiceModel.Channels;


namespace Torritix.Obviria.ServiceModel.Channels.ValidatedNamedPipe
{
    /// <summary>
    ///     A named-pipe binding whose requests carry the SID of the calling user in the
    ///     <c>SecurityID</c> header, for the service to decide what the caller may do.
    /// </summary>
    public class ValidatedNamedPipeBinding : NetNamedPipeBinding
    {

        public ValidatedNamedPipeBinding()
        {

        }

        public override BindingElementCollection CreateBindingElements()
        {

            BindingElementCollection elements = base.CreateBindingElements();

            elements.Insert(0, new ValidatedNamedPipeBindingElement());

            return elements;

        }

    }

}
