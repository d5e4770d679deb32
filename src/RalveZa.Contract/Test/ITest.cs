using System;

namespace RalveZa.Contract.Test
{
    internal interface ITest : IContract
    {
        void TakeArguments(Guid id, int intValue, string stringValue, string anotherString, SimpleData simpleData, SimpleData anotherData);

        long TakeArgumentsWithResult(double doubleValue);

        void ReportPluginInvocationError();

        void ReportBlockedState();

        void ReportSoftDependencyFailureState();

        void ReportHardDependencyFailureState();

        void NotifyOthers();

        void NotifyOtherOne();

        void NotifySome();

        void SendMessage();
    }
}
