/*
 * Wraps an IUpdate callee, following the same pattern as the other contract proxies. A MethodInfo
 * is looked up once and cached. BeforeMethod may activate the callee and creates a request context
 * for the caller contract type. The call is then forwarded to CalleeContract, and AfterMethod
 * disposes the context in finally.
 */
using RalveZa.Contract.Update;
using System;
using System.Reflection;

namespace RalveZa.Contract.ServiceProxy
{
    //
    // IUpdate Proxy concrete implementation
    //
    internal sealed class UpdateProxy : Proxy<IUpdate>, IUpdate
    {
/// <summary>
/// ContractProxyManager needs this exact (Type, IUpdate, Action&lt;Type&gt;) signature. Without it,
/// requesting an IUpdate proxy throws InvalidProxyException.
/// </summary>
public UpdateProxy(Type callerContractType,
            IUpdate calleeContract, Action<Type> activateCallee)
            : base(callerContractType, calleeContract, activateCallee)
        {
        }

        private static MethodInfo _StartDownloadAndInstallUpdate8673855 = null;
        private static MethodInfo _IsUpdateAvailable19534287 = null;
        private static MethodInfo _SetDeferredInstallation55267924 = null;
        private static MethodInfo _OnUserAction44154877 = null;
        private static MethodInfo _GetPluginState57260689 = null;
        public bool StartDownloadAndInstallUpdate()
        {
            // A parameterless lookup. If it fails, it throws ArgumentException before the
            // activation delegate runs and before any context exists.
            if (_StartDownloadAndInstallUpdate8673855 == null)
                _StartDownloadAndInstallUpdate8673855 = GetMethodInfo(typeof(IUpdate), "StartDownloadAndInstallUpdate");

            var activateRequestInfo = BeforeMethod(_StartDownloadAndInstallUpdate8673855);
            try
            {
                // The callee runs, and its bool result is produced, while the request context is
                // active. Disposal happens only afterwards.
                return CalleeContract.StartDownloadAndInstallUpdate( );
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public bool IsUpdateAvailable()
        {
            if (_IsUpdateAvailable19534287 == null)
                _IsUpdateAvailable19534287 = GetMethodInfo(typeof(IUpdate), "IsUpdateAvailable");

            var activateRequestInfo = BeforeMethod(_IsUpdateAvailable19534287);
            try
            {
                return CalleeContract.IsUpdateAvailable( );
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public void SetDeferredInstallation(bool value)
        {
            // bool and System.Boolean are the same type, so this lookup matches the
            // SetDeferredInstallation(bool) declaration.
            if (_SetDeferredInstallation55267924 == null)
                _SetDeferredInstallation55267924 = GetMethodInfo(typeof(IUpdate), "SetDeferredInstallation", typeof(System.Boolean));

            var activateRequestInfo = BeforeMethod(_SetDeferredInstallation55267924);
            try
            {
                CalleeContract.SetDeferredInstallation(value);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public void OnUserAction(Toast.ActionInfo actionInfo)
        {
            // The lookup type Toast.ActionInfo must match IUpdate's OnUserAction parameter
            // exactly. The search covers IUpdate and then the interfaces it inherits.
            if (_OnUserAction44154877 == null)
                _OnUserAction44154877 = GetMethodInfo(typeof(IUpdate), "OnUserAction", typeof(Toast.ActionInfo));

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
                _GetPluginState57260689 = GetMethodInfo(typeof(IUpdate), "GetPluginState");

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
