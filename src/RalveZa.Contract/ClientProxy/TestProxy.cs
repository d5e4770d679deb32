/*
 * Client proxy for ITest. It forwards argument-passing checks, state reports, notifications and
 * messages to the command router under "ITest". Most of its calls are void, so the router's
 * replies are discarded; two calls cast the reply, to long or to PluginStateInfo.
 */
using System;
using RalveZa.Contract.Common;
using RalveZa.Contract.Telemetry;
using RalveZa.Contract.Test;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class TestProxy : Proxy<ITest>, ITest
    {
        public TestProxy(ClientInfo clientInfo, ICommandRouter commandRouter) : base(clientInfo, commandRouter) { }
        public void TakeArguments(Guid id, int intValue, string stringValue, string anotherString, SimpleData simpleData, SimpleData anotherData)
        {
            // The Guid and int are boxed, and the six values keep declared order; simpleData and
            // anotherData share a type, so only position tells them apart.
            Execute(nameof(TakeArguments), id, intValue, stringValue, anotherString, simpleData, anotherData);
        }

        public long TakeArgumentsWithResult(double doubleValue)
        {
            // The reply must be a boxed long; a boxed int such as 5 throws InvalidCastException
            // even though int widens to long in ordinary code.
            return Execute<long>(nameof(TakeArgumentsWithResult), doubleValue);
        }

        public void ReportPluginInvocationError()
        {
            // The parameterless calls send an empty argument array, not null.
            Execute(nameof(ReportPluginInvocationError));
        }

        public void ReportBlockedState()
        {
            Execute(nameof(ReportBlockedState));
        }

        public void ReportSoftDependencyFailureState()
        {
            Execute(nameof(ReportSoftDependencyFailureState));
        }

        public void ReportHardDependencyFailureState()
        {
            Execute(nameof(ReportHardDependencyFailureState));
        }

        public void NotifyOthers()
        {
            Execute(nameof(NotifyOthers));
        }

        public void NotifyOtherOne()
        {
            Execute(nameof(NotifyOtherOne));
        }

        public void NotifySome()
        {
            Execute(nameof(NotifySome));
        }

        public void SendMessage()
        {
            Execute(nameof(SendMessage));
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }
    }
}
