using System.ServiceModel.Channels;


namespace Torritix.Obviria.ServiceModel.Channels.ValidatedNamedPipe
{
    /// <summary>
    ///     Puts the request channels of a client over the channels of the transport; the service side is the transport's own.
    /// </summary>
    public sealed class ValidatedNamedPipeBindingElement : BindingElement
    {

        public override bool CanBuildChannelFactory<TChannel>(BindingContext context)
        {

            return typeof(TChannel) == typeof(IRequestChannel) && context.CanBuildInnerChannelFactory<TChannel>();

        }

        public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
        {

            return (IChannelFactory<TChannel>)(object)new ValidatedNamedPipeChannelFactory(context.BuildInnerChannelFactory<IRequestChannel>(), context.Binding);

        }

        public override BindingElement Clone()
        {

            return new ValidatedNamedPipeBindingElement();

        }

        public override T GetProperty<T>(BindingContext context)
        {

            return context.GetInnerProperty<T>();

        }

    }

}
