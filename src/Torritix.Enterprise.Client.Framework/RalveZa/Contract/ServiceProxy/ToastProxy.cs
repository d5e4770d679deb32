/*
 * Wraps an IToast callee so that each toast operation, reads included, passes through the shared
 * Proxy<IToast> steps. First, a lazily cached MethodInfo lookup against IToast. Next,
 * BeforeMethod, which may invoke the activation delegate with typeof(IToast) and creates a request
 * context for the caller contract type. Then the call is forwarded to CalleeContract, and finally
 * AfterMethod disposes the context. ContractProxyManager registers this class because it is
 * sealed, non-public and derives from Proxy<IToast>. It builds instances through a compiled
 * delegate that calls the three-argument constructor.
 */
using RalveZa.Contract.Toast;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace RalveZa.Contract.ServiceProxy
{
    //
    // IToast Proxy concrete implementation
    //
    internal sealed class ToastProxy : Proxy<IToast>, IToast
    {
/// <summary>
/// The compiled creation delegate casts its IContract argument to IToast before calling this
/// constructor. A callee that does not implement IToast therefore fails with InvalidCastException
/// when the proxy is created, not when it is first used.
/// </summary>
public ToastProxy(Type callerContractType,
            IToast calleeContract, Action<Type> activateCallee)
            : base(callerContractType, calleeContract, activateCallee)
        {
        }

        /// <summary>
        /// There are nineteen caches, one for each forwarded method, and all IToast proxy instances
        /// share them. They are separate from the same-named fields in the other proxy classes,
        /// because static fields belong to the class that declares them.
        /// </summary>
        private static MethodInfo _RemoveToastFromActionCenterByFriendlyName17501853 = null;
        private static MethodInfo _GetList2537081 = null;
        private static MethodInfo _Add35637846 = null;
        private static MethodInfo _RemoveById39285109 = null;
        private static MethodInfo _RemoveByContractName54598423 = null;
        private static MethodInfo _RemoveAll52919930 = null;
        private static MethodInfo _ActionTriggered51485407 = null;
        private static MethodInfo _DisableByFriendlyName63420295 = null;
        private static MethodInfo _EnableByFriendlyName16278448 = null;
        private static MethodInfo _EnableAllFriendlyNamesByContractName41776795 = null;
        private static MethodInfo _DisableByContractName62984073 = null;
        private static MethodInfo _EnableByContractName21140920 = null;
        private static MethodInfo _EnableAll3913833 = null;
        private static MethodInfo _GetAllDisabledFriendlyName6647517 = null;
        private static MethodInfo _GetAllDisabledContractName64813138 = null;
        private static MethodInfo _GetGlobalNotificationsEnabled19454985 = null;
        private static MethodInfo _SetGlobalNotificationsEnabled56486210 = null;
        /// <summary>
        /// These two share their names with fields in TestProxy and UpdateProxy. They hold lookups
        /// made against IToast, so each can resolve to a declaration reached from IToast rather
        /// than from ITest or IUpdate.
        /// </summary>
        private static MethodInfo _OnUserAction44154877 = null;
        private static MethodInfo _GetPluginState57260689 = null;
        public ToastAddRemoveResult RemoveToastFromActionCenterByFriendlyName(String friendlyName)
        {
            // String here is the same type as System.String, so the lookup matches a
            // RemoveToastFromActionCenterByFriendlyName that takes a single string.
            if (_RemoveToastFromActionCenterByFriendlyName17501853 == null)
                _RemoveToastFromActionCenterByFriendlyName17501853 = GetMethodInfo(typeof(IToast), "RemoveToastFromActionCenterByFriendlyName", typeof(System.String));

            // If the activation delegate throws inside BeforeMethod, this happens before the try
            // block. No request context has been created yet, and AfterMethod is not called.
            var activateRequestInfo = BeforeMethod(_RemoveToastFromActionCenterByFriendlyName17501853);
            try
            {
                // friendlyName is forwarded without any check, so a null or empty name reaches the
                // callee as it is, and the callee's ToastAddRemoveResult comes back unchanged.
                return CalleeContract.RemoveToastFromActionCenterByFriendlyName(friendlyName);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        /// <summary>
        /// Even a read such as GetList goes through BeforeMethod. It therefore invokes the
        /// activation delegate, unless the method resolves to a declaration on IContract.
        /// </summary>
        public IReadOnlyCollection<ToastNotificationModel> GetList()
        {
            if (_GetList2537081 == null)
                _GetList2537081 = GetMethodInfo(typeof(IToast), "GetList");

            var activateRequestInfo = BeforeMethod(_GetList2537081);
            try
            {
                // The proxy returns the collection reference the callee gives; it does not copy or
                // wrap it.
                return CalleeContract.GetList();
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public ToastAddRemoveResult Add(ToastNotificationModel toast)
        {
            // The lookup needs the exact ToastNotificationModel type that IToast declares for Add.
            // A match on the name alone is not enough, and a mismatch throws ArgumentException
            // before the callee is touched.
            if (_Add35637846 == null)
                _Add35637846 = GetMethodInfo(typeof(IToast), "Add", typeof(ToastNotificationModel));

            var activateRequestInfo = BeforeMethod(_Add35637846);
            try
            {
                // The toast model is forwarded as the same object the caller passed in.
                return CalleeContract.Add(toast);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public Boolean RemoveById(Guid id)
        {
            if (_RemoveById39285109 == null)
                _RemoveById39285109 = GetMethodInfo(typeof(IToast), "RemoveById", typeof(System.Guid));

            var activateRequestInfo = BeforeMethod(_RemoveById39285109);
            try
            {
                return CalleeContract.RemoveById(id);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public Boolean RemoveByContractName(String contractName)
        {
            if (_RemoveByContractName54598423 == null)
                _RemoveByContractName54598423 = GetMethodInfo(typeof(IToast), "RemoveByContractName", typeof(System.String));

            var activateRequestInfo = BeforeMethod(_RemoveByContractName54598423);
            try
            {
                return CalleeContract.RemoveByContractName(contractName);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public Boolean RemoveAll()
        {
            if (_RemoveAll52919930 == null)
                _RemoveAll52919930 = GetMethodInfo(typeof(IToast), "RemoveAll");

            var activateRequestInfo = BeforeMethod(_RemoveAll52919930);
            try
            {
                return CalleeContract.RemoveAll( );
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public Boolean ActionTriggered(ActionInfo actionInfo)
        {
            // ActionInfo resolves through the using directive for RalveZa.Contract.Toast. The
            // lookup type must equal the parameter type that IToast declares for ActionTriggered.
            if (_ActionTriggered51485407 == null)
                _ActionTriggered51485407 = GetMethodInfo(typeof(IToast), "ActionTriggered", typeof(ActionInfo));

            var activateRequestInfo = BeforeMethod(_ActionTriggered51485407);
            try
            {
                return CalleeContract.ActionTriggered(actionInfo);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public Boolean DisableByFriendlyName(String friendlyName, String contractName)
        {
            // The lookup matches only an overload that takes two strings. The arguments are
            // forwarded in the declared order, friendlyName then contractName, and swapping them
            // would compile without any error.
            if (_DisableByFriendlyName63420295 == null)
                _DisableByFriendlyName63420295 = GetMethodInfo(typeof(IToast), "DisableByFriendlyName", typeof(System.String), typeof(System.String));

            var activateRequestInfo = BeforeMethod(_DisableByFriendlyName63420295);
            try
            {
                // The callee's boolean result passes through unchanged after the finally block has
                // disposed the context.
                return CalleeContract.DisableByFriendlyName(friendlyName, contractName);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public Boolean EnableByFriendlyName(String friendlyName)
        {
            if (_EnableByFriendlyName16278448 == null)
                _EnableByFriendlyName16278448 = GetMethodInfo(typeof(IToast), "EnableByFriendlyName", typeof(System.String));

            var activateRequestInfo = BeforeMethod(_EnableByFriendlyName16278448);
            try
            {
                return CalleeContract.EnableByFriendlyName(friendlyName);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public Boolean EnableAllFriendlyNamesByContractName(String contractName)
        {
            if (_EnableAllFriendlyNamesByContractName41776795 == null)
                _EnableAllFriendlyNamesByContractName41776795 = GetMethodInfo(typeof(IToast), "EnableAllFriendlyNamesByContractName", typeof(System.String));

            var activateRequestInfo = BeforeMethod(_EnableAllFriendlyNamesByContractName41776795);
            try
            {
                return CalleeContract.EnableAllFriendlyNamesByContractName(contractName);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public Boolean DisableByContractName(String contractName)
        {
            if (_DisableByContractName62984073 == null)
                _DisableByContractName62984073 = GetMethodInfo(typeof(IToast), "DisableByContractName", typeof(System.String));

            var activateRequestInfo = BeforeMethod(_DisableByContractName62984073);
            try
            {
                return CalleeContract.DisableByContractName(contractName);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public Boolean EnableByContractName(String contractName)
        {
            if (_EnableByContractName21140920 == null)
                _EnableByContractName21140920 = GetMethodInfo(typeof(IToast), "EnableByContractName", typeof(System.String));

            var activateRequestInfo = BeforeMethod(_EnableByContractName21140920);
            try
            {
                return CalleeContract.EnableByContractName(contractName);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public Boolean EnableAll()
        {
            // EnableAll takes no arguments, so the lookup receives an empty parameter-type array
            // and matches only a parameterless EnableAll.
            if (_EnableAll3913833 == null)
                _EnableAll3913833 = GetMethodInfo(typeof(IToast), "EnableAll");

            var activateRequestInfo = BeforeMethod(_EnableAll3913833);
            try
            {
                return CalleeContract.EnableAll( );
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public List<String> GetAllDisabledFriendlyName()
        {
            if (_GetAllDisabledFriendlyName6647517 == null)
                _GetAllDisabledFriendlyName6647517 = GetMethodInfo(typeof(IToast), "GetAllDisabledFriendlyName");

            var activateRequestInfo = BeforeMethod(_GetAllDisabledFriendlyName6647517);
            try
            {
                // The list the callee returns goes back to the caller as the same reference.
                return CalleeContract.GetAllDisabledFriendlyName( );
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public List<String> GetAllDisabledContractName()
        {
            if (_GetAllDisabledContractName64813138 == null)
                _GetAllDisabledContractName64813138 = GetMethodInfo(typeof(IToast), "GetAllDisabledContractName");

            var activateRequestInfo = BeforeMethod(_GetAllDisabledContractName64813138);
            try
            {
                return CalleeContract.GetAllDisabledContractName( );
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public Boolean GetGlobalNotificationsEnabled()
        {
            if (_GetGlobalNotificationsEnabled19454985 == null)
                _GetGlobalNotificationsEnabled19454985 = GetMethodInfo(typeof(IToast), "GetGlobalNotificationsEnabled");

            var activateRequestInfo = BeforeMethod(_GetGlobalNotificationsEnabled19454985);
            try
            {
                // A plain getter still runs inside a fresh request context for the caller contract
                // type. That context is disposed as soon as the value has been read.
                return CalleeContract.GetGlobalNotificationsEnabled( );
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public void SetGlobalNotificationsEnabled(Boolean enabled)
        {
            if (_SetGlobalNotificationsEnabled56486210 == null)
                _SetGlobalNotificationsEnabled56486210 = GetMethodInfo(typeof(IToast), "SetGlobalNotificationsEnabled", typeof(System.Boolean));

            var activateRequestInfo = BeforeMethod(_SetGlobalNotificationsEnabled56486210);
            try
            {
                // Nothing is returned, but the finally block still disposes the context, whether
                // or not the callee throws.
                CalleeContract.SetGlobalNotificationsEnabled(enabled);
            }
            finally
            {
                AfterMethod(activateRequestInfo);
            }
        } // method

        public void OnUserAction(ActionInfo actionInfo)
        {
            // OnUserAction is looked up on IToast itself first and then on its inherited
            // interfaces. The first declaration with a matching signature is cached.
            if (_OnUserAction44154877 == null)
                _OnUserAction44154877 = GetMethodInfo(typeof(IToast), "OnUserAction", typeof(ActionInfo));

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
            // The MethodInfo found for GetPluginState decides, through its declaring type, whether
            // BeforeMethod invokes the activation delegate before the call is forwarded.
            if (_GetPluginState57260689 == null)
                _GetPluginState57260689 = GetMethodInfo(typeof(IToast), "GetPluginState");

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
