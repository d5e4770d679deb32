/*
 * Wraps an ITest callee so that each ITest call made through it runs inside a request context for
 * the caller contract type. Each method finds its ITest MethodInfo on the first call and keeps it
 * in a static field. It passes that MethodInfo to the base BeforeMethod, which may invoke the
 * activation delegate and then creates the context. It then forwards the arguments to
 * CalleeContract and disposes the context in a finally block through AfterMethod.
 * ContractProxyManager finds this class by reflection because it is non-public, sealed and derives
 * from Proxy<ITest>.
 */
using RalveZa.Contract.Test;
using System;
using System.Reflection;

namespace RalveZa.Contract.ServiceProxy
{
    //
    // ITest Proxy concrete implementation
    //
    internal sealed class TestProxy : Proxy<ITest>, ITest
    {
/// <summary>
/// ContractProxyManager.CreateProxy looks for a constructor with exactly the parameter types (Type,
/// ITest, Action&lt;Type&gt;). If this signature changes, it throws InvalidProxyException the first
/// time an ITest proxy is requested.
/// </summary>
public TestProxy(Type callerContractType,
            ITest calleeContract, Action<Type> activateCallee)
            : base(callerContractType, calleeContract, activateCallee)
        {
        }

        /// <summary>
        /// These static caches are shared by every TestProxy instance and stay null until the
        /// matching method is first called. Each one holds the MethodInfo that BeforeMethod
        /// inspects to decide whether to activate the callee.
        /// </summary>
        private static MethodInfo _TakeArguments3424300 = null;
        private static MethodInfo _TakeArgumentsWithResult48213362 = null;
        private static MethodInfo _ReportPluginInvocationError26259658 = null;
        private static MethodInfo _ReportBlockedState53341043 = null;
        private static MethodInfo _ReportSoftDependencyFailureState11175599 = null;
        private static MethodInfo _ReportHardDependencyFailureState15938493 = null;
        private static MethodInfo _NotifyOthers66792413 = null;
        private static MethodInfo _NotifyOtherOne15282255 = null;
        private static MethodInfo _NotifySome56920658 = null;
        private static MethodInfo _SendMessage133928 = null;
        private static MethodInfo _OnUserAction44154877 = null;
        private static MethodInfo _GetPluginState57260689 = null;
        public void TakeArguments(Guid id, Int32 intValue, String stringValue, String anotherString, SimpleData simpleData, SimpleData anotherData)
        {
            // The lookup runs only while the cache is null. It needs the exact parameter types of
            // the ITest declaration, and any mismatch makes GetMethodInfo throw ArgumentException
            // here, before any request context exists. Two threads that make the first call at the
            // same time each run the same search and store its result.
            if (_TakeArguments3424300 == null)
                _TakeArguments3424300 = GetMethodInfo(typeof(ITest), "TakeArguments", typeof(System.Guid), typeof(System.Int32), typeof(System.String), typeof(System.String), typeof(SimpleData), typeof(SimpleData));

            // Runs before the call is forwarded. Unless the MethodInfo was declared on IContract
            // itself, this invokes the activation delegate with typeof(ITest). It then returns the
            // RequestContext created for the caller contract type, which must be handed to
            // AfterMethod.
            var activateRequestInfo = BeforeMethod(_TakeArguments3424300);
            try
            {
                // A null callee given to the constructor fails here with a NullReferenceException,
                // after the context has been created; the finally block still disposes that
                // context.
                CalleeContract.TakeArguments(id, intValue, stringValue, anotherString, simpleData, anotherData);
            }
            finally
            {
                // Because it sits in finally, the context is disposed on both the normal path and
                // the exception path of the callee call.
                AfterMethod(activateRequestInfo);
            }
        } // method

        public Int64 TakeArgumentsWithResult(Double doubleValue)
        {
            if (_TakeArgumentsWithResult48213362 == null)
                _TakeArgumentsWithResult48213362 = GetMethodInfo(typeof(ITest), "TakeArgumentsWithResult", typeof(System.Double));

            var activateRequestInfo = BeforeMethod(_TakeArgumentsWithResult48213362);
            try
            {
                // The callee's result is computed while the context is still active. The finally
                // block disposes the context only after the value has been produced, and the value
                // is then returned unchanged.
                return CalleeContract.TakeArgumentsWithResult(doubleValue);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public void ReportPluginInvocationError()
        {
            // Passing no parameter types gives GetMethodInfo an empty array, so it matches only a
            // parameterless ReportPluginInvocationError.
            if (_ReportPluginInvocationError26259658 == null)
                _ReportPluginInvocationError26259658 = GetMethodInfo(typeof(ITest), "ReportPluginInvocationError");

            var activateRequestInfo = BeforeMethod(_ReportPluginInvocationError26259658);
            try
            {
                CalleeContract.ReportPluginInvocationError();
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public void ReportBlockedState()
        {
            if (_ReportBlockedState53341043 == null)
                _ReportBlockedState53341043 = GetMethodInfo(typeof(ITest), "ReportBlockedState");

            var activateRequestInfo = BeforeMethod(_ReportBlockedState53341043);
            try
            {
                CalleeContract.ReportBlockedState();
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public void ReportSoftDependencyFailureState()
        {
            if (_ReportSoftDependencyFailureState11175599 == null)
                _ReportSoftDependencyFailureState11175599 = GetMethodInfo(typeof(ITest), "ReportSoftDependencyFailureState");

            var activateRequestInfo = BeforeMethod(_ReportSoftDependencyFailureState11175599);
            try
            {
                CalleeContract.ReportSoftDependencyFailureState();
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public void ReportHardDependencyFailureState()
        {
            if (_ReportHardDependencyFailureState15938493 == null)
                _ReportHardDependencyFailureState15938493 = GetMethodInfo(typeof(ITest), "ReportHardDependencyFailureState");

            var activateRequestInfo = BeforeMethod(_ReportHardDependencyFailureState15938493);
            try
            {
                CalleeContract.ReportHardDependencyFailureState();
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public void NotifyOthers()
        {
            if (_NotifyOthers66792413 == null)
                _NotifyOthers66792413 = GetMethodInfo(typeof(ITest), "NotifyOthers");

            var activateRequestInfo = BeforeMethod(_NotifyOthers66792413);
            try
            {
                CalleeContract.NotifyOthers();
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public void NotifyOtherOne()
        {
            if (_NotifyOtherOne15282255 == null)
                _NotifyOtherOne15282255 = GetMethodInfo(typeof(ITest), "NotifyOtherOne");

            var activateRequestInfo = BeforeMethod(_NotifyOtherOne15282255);
            try
            {
                CalleeContract.NotifyOtherOne();
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public void NotifySome()
        {
            if (_NotifySome56920658 == null)
                _NotifySome56920658 = GetMethodInfo(typeof(ITest), "NotifySome");

            var activateRequestInfo = BeforeMethod(_NotifySome56920658);
            try
            {
                CalleeContract.NotifySome();
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public void SendMessage()
        {
            if (_SendMessage133928 == null)
                _SendMessage133928 = GetMethodInfo(typeof(ITest), "SendMessage");

            var activateRequestInfo = BeforeMethod(_SendMessage133928);
            try
            {
                CalleeContract.SendMessage();
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        /// <summary>
        /// The lookup uses typeof(Toast.ActionInfo), which must be the exact parameter type that
        /// ITest declares for OnUserAction. GetMethodInfo checks ITest first and then each
        /// interface ITest inherits, so a declaration on a base contract is still found.
        /// </summary>
        public void OnUserAction(Toast.ActionInfo actionInfo)
        {
            if (_OnUserAction44154877 == null)
                _OnUserAction44154877 = GetMethodInfo(typeof(ITest), "OnUserAction", typeof(Toast.ActionInfo));

            // If the lookup resolved OnUserAction to a declaration on IContract, BeforeMethod
            // skips the activation delegate and only creates the request context.
            var activateRequestInfo = BeforeMethod(_OnUserAction44154877);
            try
            {
                CalleeContract.OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public Common.PluginStateInfo GetPluginState()
        {
            if (_GetPluginState57260689 == null)
                _GetPluginState57260689 = GetMethodInfo(typeof(ITest), "GetPluginState");

            var activateRequestInfo = BeforeMethod(_GetPluginState57260689);
            try
            {
                return CalleeContract.GetPluginState( );
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

    } // class
}
