using System;
using System.ServiceModel.Channels;


namespace Torritix.Obviria.ServiceModel.Channels.ValidatedNamedPipe
{
    /// <summary>
    ///     Puts the request channels of a client over the channels of the transport; the service side is the transport's own,
    ///     waiting for its clients without a time limit.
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

        public override bool CanBuildChannelListener<TChannel>(BindingContext context)
        {

            return context.CanBuildInnerChannelListener<TChannel>();

        }

        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {

            // Mono's named-pipe listener waits for a client no longer than the receive timeout, then goes on with an
            // unconnected pipe and takes no client after it: the listener waits as long as a wait handle can
            context.Binding.ReceiveTimeout = TimeSpan.FromMilliseconds(int.MaxValue);

            return context.BuildInnerChannelListener<TChannel>();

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
