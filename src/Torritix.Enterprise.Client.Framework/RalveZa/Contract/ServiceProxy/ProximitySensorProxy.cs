/*
 * Puts a hook before and after each IProximitySensor call on the wrapped callee. Each method
 * resolves its reflection MethodInfo once through GetMethodInfo and keeps it in a static field. It
 * passes that MethodInfo to BeforeMethod, forwards the arguments unchanged to CalleeContract, and
 * returns the object BeforeMethod gave back to AfterMethod inside a finally block. BeforeMethod
 * therefore always comes first, and AfterMethod runs even when the callee throws.
 */
using RalveZa.Contract.ProximitySensor;
using System;
using System.Reflection;

namespace RalveZa.Contract.ServiceProxy
{
    internal sealed class ProximitySensorProxy : Proxy<IProximitySensor>, IProximitySensor, IContract
    {
        /// <summary>
        /// Each slot caches one member's MethodInfo. The slots are static, so a lookup made through
        /// one proxy instance is reused by every other, and each stays null until its member is
        /// first called.
        /// </summary>
        private static MethodInfo _SetOnboardingCompletionStatus10441773;
        private static MethodInfo _IsCVFPlatform38495070;
        private static MethodInfo _OnUserAction11905574;
        private static MethodInfo _GetPluginState30388215;

        public ProximitySensorProxy(
            Type callerContractType,
            IProximitySensor calleeContract,
            Action<Type> activateCallee)
            : base(callerContractType, calleeContract, activateCallee)
        {
        }

        public void SetOnboardingCompletionStatus(bool value)
        {
            if (_SetOnboardingCompletionStatus10441773 == null)
            {
                // typeof(bool) has to match the single bool parameter of the interface member, and
                // must be changed along with that signature.
                _SetOnboardingCompletionStatus10441773 = this.GetMethodInfo(typeof (IProximitySensor), "SetOnboardingCompletionStatus", typeof (bool));
            }
            object obj = this.BeforeMethod(_SetOnboardingCompletionStatus10441773);
            try
            {
                this.CalleeContract.SetOnboardingCompletionStatus(value);
            }
            finally
            {
                // AfterMethod sits in finally so it pairs with BeforeMethod on both normal return
                // and exception. If AfterMethod throws, its exception replaces the callee's.
                this.AfterMethod(obj);
            }
        }

        public bool IsCVFPlatform()
        {
            if (_IsCVFPlatform38495070 == null)
            {
                _IsCVFPlatform38495070 = this.GetMethodInfo(typeof (IProximitySensor), "IsCVFPlatform");
            }
            object obj = this.BeforeMethod(_IsCVFPlatform38495070);
            // result is declared outside try so it can be returned after finally. If the callee
            // throws, control never reaches the return.
            bool result;
            try
            {
                result = this.CalleeContract.IsCVFPlatform();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }

        public void OnUserAction(RalveZa.Contract.Toast.ActionInfo actionInfo)
        {
            if (_OnUserAction11905574 == null)
            {
                _OnUserAction11905574 = this.GetMethodInfo(typeof (IProximitySensor), "OnUserAction", typeof (RalveZa.Contract.Toast.ActionInfo));
            }
            object obj = this.BeforeMethod(_OnUserAction11905574);
            // The call goes through an IContract cast. A callee that does not implement IContract
            // would throw InvalidCastException here, inside the try, so AfterMethod still runs.
            try
            {
                ((IContract)this.CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                this.AfterMethod(obj);
            }
        }

        public RalveZa.Contract.Common.PluginStateInfo GetPluginState()
        {
            if (_GetPluginState30388215 == null)
            {
                _GetPluginState30388215 = this.GetMethodInfo(typeof (IProximitySensor), "GetPluginState");
            }
            object obj = this.BeforeMethod(_GetPluginState30388215);
            RalveZa.Contract.Common.PluginStateInfo result;
            try
            {
                result = ((IContract)this.CalleeContract).GetPluginState();
            }
            finally
            {
                this.AfterMethod(obj);
            }
            return result;
        }
    }
}
