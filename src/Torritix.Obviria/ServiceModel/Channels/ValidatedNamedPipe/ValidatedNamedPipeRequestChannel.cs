using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;


namespace Torritix.Obviria.ServiceModel.Channels.ValidatedNamedPipe
{
    /// <summary>
    ///     Adds the <c>SecurityID</c> header (the SID of the calling user) to every request.
    /// </summary>
    internal sealed class ValidatedNamedPipeRequestChannel : ChannelBase, IRequestChannel
    {

        public const string HEADER_NAME = "SecurityID";
        public const string HEADER_NAMESPACE = "http://global.schema.org/validatednamedpipechannel";

        readonly IRequestChannel _InnerChannel;

        public EndpointAddress RemoteAddress => _InnerChannel.RemoteAddress;

        public Uri Via => _InnerChannel.Via;

        public ValidatedNamedPipeRequestChannel(ChannelManagerBase channelManager, IRequestChannel innerChannel) : base(channelManager)
        {

            _InnerChannel = innerChannel;

        }

        /// <summary>
        ///     The SID of the user running this process; Mono on Unix has no Windows SID, there the user is
        ///     <c>S-1-22-1-&lt;uid&gt;</c> as Samba maps Unix users (Mono's identity token is the uid).
        /// </summary>
        static string GetCallerSid()
        {

            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {

                return Environment.OSVersion.Platform == PlatformID.Unix ? $"S-1-22-1-{identity.Token}" : identity.User.Value;

            }

        }

        static Message AddSecurityId(Message message)
        {

            message.Headers.Add(MessageHeader.CreateHeader(HEADER_NAME, HEADER_NAMESPACE, GetCallerSid()));

            return message;

        }

        /// <summary>
        ///     As WCF on Windows, fails when no service listens on the pipe within the open timeout: Mono's named pipe
        ///     client waits for the pipe (the socket <c>CoreFxPipe_&lt;name&gt;</c> in the temporary folder) without end, also
        ///     when the socket was left behind by a service that ended. Between two connections Mono's listener has no socket
        ///     for a moment, hence the wait.
        /// </summary>
        void CheckListening()
        {

            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {

                return;

            }

            string pipe = Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + Via.LocalPath.Substring(1).Replace('/', '\\'));
            Stopwatch waited = Stopwatch.StartNew();

            while (!File.Exists(pipe) || !IsListenedOn(pipe))
            {

                if (waited.Elapsed > ((IDefaultCommunicationTimeouts) Manager).OpenTimeout)
                {

                    throw new EndpointNotFoundException($"There was no endpoint listening at {Via} that could accept the message.");

                }

                Thread.Sleep(10);

            }

        }

        /// <summary>
        ///     Whether a socket listens at <paramref name="path" />: Linux lists the listening ones (flag <c>__SO_ACCEPTCON</c>)
        ///     in <c>/proc/net/unix</c>, without connecting to them; a socket whose process ended is not among them.
        /// </summary>
        static bool IsListenedOn(string path)
        {

            return File.ReadLines("/proc/net/unix").Any(line => line.EndsWith(" " + path) && line.Split(' ')[3] == "00010000");

        }

        /// <summary>
        ///     Sends the request again when its connection was reset before the service took it: Mono's listener takes
        ///     one connection at a time and closes its socket after it, resetting a connection made to it meanwhile.
        /// </summary>
        Message Send(Message message, Func<Message, Message> request)
        {

            CheckListening();

            MessageBuffer buffer = AddSecurityId(message).CreateBufferedCopy(int.MaxValue);
            Stopwatch waited = Stopwatch.StartNew();

            while (true)
            {

                try
                {

                    return request(buffer.CreateMessage());

                }
                catch (Exception e) when (IsConnectionReset(e) && waited.Elapsed < ((IDefaultCommunicationTimeouts) Manager).OpenTimeout)
                {

                    Thread.Sleep(50);

                    CheckListening();

                }

            }

        }

        static bool IsConnectionReset(Exception exception)
        {

            for (; exception != null; exception = exception.InnerException)
            {

                if (exception is SocketException socketException && socketException.SocketErrorCode == SocketError.ConnectionReset)
                {

                    return true;

                }

            }

            return false;

        }

        public Message Request(Message message)
        {

            return Send(message, _InnerChannel.Request);

        }

        public Message Request(Message message, TimeSpan timeout)
        {

            return Send(message, request => _InnerChannel.Request(request, timeout));

        }

        public IAsyncResult BeginRequest(Message message, AsyncCallback callback, object state)
        {

            return _InnerChannel.BeginRequest(AddSecurityId(message), callback, state);

        }

        public IAsyncResult BeginRequest(Message message, TimeSpan timeout, AsyncCallback callback, object state)
        {

            return _InnerChannel.BeginRequest(AddSecurityId(message), timeout, callback, state);

        }

        public Message EndRequest(IAsyncResult result)
        {

            return _InnerChannel.EndRequest(result);

        }

        protected override void OnOpen(TimeSpan timeout)
        {

            _InnerChannel.Open(timeout);

        }

        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {

            return _InnerChannel.BeginOpen(timeout, callback, state);

        }

        protected override void OnEndOpen(IAsyncResult result)
        {

            _InnerChannel.EndOpen(result);

        }

        protected override void OnClose(TimeSpan timeout)
        {

            _InnerChannel.Close(timeout);

        }

        protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state)
        {

            return _InnerChannel.BeginClose(timeout, callback, state);

        }

        protected override void OnEndClose(IAsyncResult result)
        {

            _InnerChannel.EndClose(result);

        }

        protected override void OnAbort()
        {

            _InnerChannel.Abort();

        }

    }

}
