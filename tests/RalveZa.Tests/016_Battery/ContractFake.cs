using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace RalveZa.Tests.Battery
{
    /// <summary>
    /// A contract (or the plugin command router) whose calls are recorded and answered by a function.
    /// </summary>
    internal sealed class ContractFake<T> : RealProxy
    {
        private readonly Func<IMethodCallMessage, object> _Answer;

        public ContractFake(Func<IMethodCallMessage, object> answer) : base(typeof(T))
        {
            _Answer = answer;
        }

        public List<IMethodCallMessage> Calls { get; } = new List<IMethodCallMessage>();

        public T Object => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            Calls.Add(call);
            return new ReturnMessage(_Answer(call), null, 0, call.LogicalCallContext, call);
        }
    }
}
