using System;
using System.ServiceModel;
using System.ServiceModel.Channels;


namespace Torritix.Obviria.ServiceModel.Channels.ValidatedNamedPipe
{
    internal sealed class ValidatedNamedPipeChannelFactory : ChannelFactoryBase<IRequestChannel>
    {

        readonly IChannelFactory<IRequestChannel> _InnerFactory;

        public ValidatedNamedPipeChannelFactory(IChannelFactory<IRequestChannel> innerFactory, IDefaultCommunicationTimeouts timeouts) : base(timeouts)
        {

            _InnerFactory = innerFactory;

        }

        protected override IRequestChannel OnCreateChannel(EndpointAddress address, Uri via)
        {

            return new ValidatedNamedPipeRequestChannel(this, _InnerFactory.CreateChannel(address, via));

        }

        protected override void OnOpen(TimeSpan timeout)
        {

            _InnerFactory.Open(timeout);

        }

        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {

            return _InnerFactory.BeginOpen(timeout, callback, state);

        }

        protected override void OnEndOpen(IAsyncResult result)
        {

            _InnerFactory.EndOpen(result);

        }

        protected override void OnClose(TimeSpan timeout)
        {

            base.OnClose(timeout);
            _InnerFactory.Close(timeout);

        }

        protected override void OnAbort()
        {

            base.OnAbort();
            _InnerFactory.Abort();

        }

    }

}
