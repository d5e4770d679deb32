/*
 * Wraps plugin contract implementations in per-interface proxies that forward every call to the
 * real implementation, the callee, and bracket each call with hooks from the Proxy<T> base class.
 * Each proxy method looks up the reflection MethodInfo for its interface member on the first call
 * and keeps it in a static field, so later calls skip the lookup. It passes that MethodInfo to
 * BeforeMethod, forwards the arguments unchanged to CalleeContract, and hands the value
 * BeforeMethod returned to AfterMethod in a finally block. OnUserAction and GetPluginState are
 * called through an IContract cast. Construction passes its three arguments to the base class,
 * which keeps all per-instance state.
 */
namespace RalveZa.Contract.ServiceProxy
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using RalveZa.Contract;
    using RalveZa.Contract.Battery;
    using RalveZa.Contract.BiosAlert;
    using RalveZa.Contract.BiosAttributes;
    using RalveZa.Contract.ClientAnnunciator;
    using RalveZa.Contract.LorveVan;
    using RalveZa.Contract.DiscreteGraphics;
    using RalveZa.Contract.Network;
    using RalveZa.Contract.PowerManager;
    using RalveZa.Contract.Privacy;
    using RalveZa.Contract.Toast;

    /// <summary>
    /// Proxy for IPrivacy with four forwarded members: two capability queries plus the OnUserAction
    /// and GetPluginState pair that every proxy in this namespace carries.
    /// </summary>
    internal sealed class PrivacyProxy : Proxy<IPrivacy>, IPrivacy
    {
        /// <summary>
        /// Each cached MethodInfo is static, so one lookup serves every PrivacyProxy instance; it
        /// stays null until the matching method runs once.
        /// </summary>
        private static MethodInfo _IsCameraOrMicrophonePrivacySupported54022361;
        private static MethodInfo _IsSafeScreenSupported4382438;
        private static MethodInfo _OnUserAction19891301;
        private static MethodInfo _GetPluginState64478870;
        /// <summary>
        /// The constructor body is empty: the caller contract type, the callee and the activation
        /// callback go straight to Proxy&lt;IPrivacy&gt;, and this class adds no instance fields of
        /// its own.
        /// </summary>
        public PrivacyProxy(Type callerContractType, IPrivacy calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee)
        {
        }

        /// <summary>
        /// The capability answer comes only from the callee; the proxy adds the cached lookup and
        /// the before/after bracket around the call.
        /// </summary>
        public bool IsCameraOrMicrophonePrivacySupported()
        {
            // This lookup is lazy: the reflection search runs on the first call, and later calls
            // find the field already set and skip it.
            if (_IsCameraOrMicrophonePrivacySupported54022361 == null)
            {
                // The empty Type array says the member takes no parameters, which matches this
                // method's signature.
                _IsCameraOrMicrophonePrivacySupported54022361 = GetMethodInfo(typeof(IPrivacy), "IsCameraOrMicrophonePrivacySupported", new System.Type[] { });
            }
            // The value BeforeMethod returns is kept in p so that the same value reaches
            // AfterMethod after the call.
            var p = BeforeMethod(_IsCameraOrMicrophonePrivacySupported54022361);
            try
            {
                // The callee's result is evaluated before the finally block runs, so AfterMethod
                // runs after the answer is known and before it reaches the caller.
                return this.CalleeContract.IsCameraOrMicrophonePrivacySupported();
            }
            finally
            {
                // AfterMethod runs whether the callee returns or throws; with no catch block, any
                // exception from the callee still reaches the caller after this runs.
                AfterMethod(p);
            }
        }

        /// <summary>
        /// Same bracket as the method above, but with its own static field, so caching one member
        /// never fills in another.
        /// </summary>
        public bool IsSafeScreenSupported()
        {
            if (_IsSafeScreenSupported4382438 == null)
            {
                _IsSafeScreenSupported4382438 = GetMethodInfo(typeof(IPrivacy), "IsSafeScreenSupported", new System.Type[] { });
            }
            var p = BeforeMethod(_IsSafeScreenSupported4382438);
            try
            {
                return this.CalleeContract.IsSafeScreenSupported();
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// OnUserAction returns nothing, so the bracket here only wraps the forwarded call; the
        /// ActionInfo argument is passed on as received.
        /// </summary>
        public void OnUserAction(RalveZa.Contract.Toast.ActionInfo actionInfo)
        {
            if (_OnUserAction19891301 == null)
            {
                // A one-element Type array holding ActionInfo picks the OnUserAction member whose
                // single parameter has that type.
                _OnUserAction19891301 = GetMethodInfo(typeof(IPrivacy), "OnUserAction", new System.Type[] { typeof(RalveZa.Contract.Toast.ActionInfo) });
            }
            var p = BeforeMethod(_OnUserAction19891301);
            try
            {
                ((IContract)this.CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// Returns the callee's PluginStateInfo exactly as it comes back; the proxy adds no
        /// processing of its own.
        /// </summary>
        public RalveZa.Contract.Common.PluginStateInfo GetPluginState()
        {
            if (_GetPluginState64478870 == null)
            {
                _GetPluginState64478870 = GetMethodInfo(typeof(IPrivacy), "GetPluginState", new System.Type[] { });
            }
            var p = BeforeMethod(_GetPluginState64478870);
            try
            {
                // The cast makes the call bind to the GetPluginState member declared on IContract,
                // not to a member found through IPrivacy.
                return ((IContract)this.CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(p);
            }
        }
    }

    /// <summary>
    /// Proxy for IPowerManager: one power-plan query plus the common OnUserAction and
    /// GetPluginState members.
    /// </summary>
    internal sealed class PowerManagerProxy : Proxy<IPowerManager>, IPowerManager
    {
        private static MethodInfo _GetPowerPlanGuidByName4315243;
        /// <summary>
        /// This field has the same name as a field in PrivacyProxy, but static fields belong to
        /// their own class, so each proxy type caches its own MethodInfo.
        /// </summary>
        private static MethodInfo _OnUserAction19891301;
        private static MethodInfo _GetPluginState64478870;
        /// <summary>
        /// The base receives IPowerManager as its type argument, so CalleeContract is typed as
        /// IPowerManager in the methods below.
        /// </summary>
        public PowerManagerProxy(Type callerContractType, IPowerManager calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee)
        {
        }

        /// <summary>
        /// The plan name is forwarded unchanged, null and empty strings included; the proxy
        /// performs no check, so any handling of a missing name belongs to the callee.
        /// </summary>
        public System.Guid GetPowerPlanGuidByName(string powerPlanName)
        {
            if (_GetPowerPlanGuidByName4315243 == null)
            {
                // The single typeof(string) entry matches the one string parameter of
                // GetPowerPlanGuidByName.
                _GetPowerPlanGuidByName4315243 = GetMethodInfo(typeof(IPowerManager), "GetPowerPlanGuidByName", new System.Type[] { typeof(string) });
            }
            var p = BeforeMethod(_GetPowerPlanGuidByName4315243);
            try
            {
                // The Guid is returned by value from the callee; because the return sits inside
                // try, AfterMethod still runs before the caller receives it.
                return this.CalleeContract.GetPowerPlanGuidByName(powerPlanName);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        public void OnUserAction(RalveZa.Contract.Toast.ActionInfo actionInfo)
        {
            if (_OnUserAction19891301 == null)
            {
                // The lookup is made against typeof(IPowerManager), even though the call below
                // goes through IContract.
                _OnUserAction19891301 = GetMethodInfo(typeof(IPowerManager), "OnUserAction", new System.Type[] { typeof(RalveZa.Contract.Toast.ActionInfo) });
            }
            var p = BeforeMethod(_OnUserAction19891301);
            try
            {
                ((IContract)this.CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        public RalveZa.Contract.Common.PluginStateInfo GetPluginState()
        {
            if (_GetPluginState64478870 == null)
            {
                // An empty Type array again selects the parameterless GetPluginState member of
                // IPowerManager.
                _GetPluginState64478870 = GetMethodInfo(typeof(IPowerManager), "GetPluginState", new System.Type[] { });
            }
            var p = BeforeMethod(_GetPluginState64478870);
            try
            {
                return ((IContract)this.CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(p);
            }
        }
    }

    /// <summary>
    /// Proxy for INetwork: the widest proxy here, with ten forwarded members, each backed by its
    /// own static MethodInfo field.
    /// </summary>
    internal sealed class NetworkProxy : Proxy<INetwork>, INetwork
    {
        /// <summary>
        /// Each of the ten fields below is filled on first use by the method that forwards that
        /// member.
        /// </summary>
        private static MethodInfo _GetNetworkSSIDWithinRangeList31962881;
        private static MethodInfo _GetNetworkSSIDOutOfRangeList15628664;
        private static MethodInfo _SetNetworkSSIDPreferredList226209;
        private static MethodInfo _GetNetworkSSIDPreferredList36252347;
        private static MethodInfo _GetNetworkTrafficPriority46738440;
        private static MethodInfo _SetNetworkTrafficPriority28380359;
        private static MethodInfo _GetNetworkWiFiDiags3107384;
        private static MethodInfo _GetAPSwitchGainInfo55634331;
        private static MethodInfo _OnUserAction19891301;
        private static MethodInfo _GetPluginState64478870;
        public NetworkProxy(Type callerContractType, INetwork calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee)
        {
        }

        /// <summary>
        /// The list of strings comes back from the callee as-is; the proxy neither copies nor
        /// filters it.
        /// </summary>
        public System.Collections.Generic.List<string> GetNetworkSSIDWithinRangeList()
        {
            if (_GetNetworkSSIDWithinRangeList31962881 == null)
            {
                _GetNetworkSSIDWithinRangeList31962881 = GetMethodInfo(typeof(INetwork), "GetNetworkSSIDWithinRangeList", new System.Type[] { });
            }
            var p = BeforeMethod(_GetNetworkSSIDWithinRangeList31962881);
            try
            {
                return this.CalleeContract.GetNetworkSSIDWithinRangeList();
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// Same bracket as the in-range query; the two queries keep separate cached MethodInfo
        /// fields.
        /// </summary>
        public System.Collections.Generic.List<string> GetNetworkSSIDOutOfRangeList()
        {
            if (_GetNetworkSSIDOutOfRangeList15628664 == null)
            {
                _GetNetworkSSIDOutOfRangeList15628664 = GetMethodInfo(typeof(INetwork), "GetNetworkSSIDOutOfRangeList", new System.Type[] { });
            }
            var p = BeforeMethod(_GetNetworkSSIDOutOfRangeList15628664);
            try
            {
                return this.CalleeContract.GetNetworkSSIDOutOfRangeList();
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// The caller's List reference is passed straight through, so the callee receives the same
        /// list object; the bool result is the callee's own.
        /// </summary>
        public bool SetNetworkSSIDPreferredList(System.Collections.Generic.List<string> preferredSSIDList)
        {
            if (_SetNetworkSSIDPreferredList226209 == null)
            {
                // The closed generic type List<string> must match the declared parameter type for
                // the lookup to find this member.
                _SetNetworkSSIDPreferredList226209 = GetMethodInfo(typeof(INetwork), "SetNetworkSSIDPreferredList", new System.Type[] { typeof(System.Collections.Generic.List<string>) });
            }
            var p = BeforeMethod(_SetNetworkSSIDPreferredList226209);
            try
            {
                return this.CalleeContract.SetNetworkSSIDPreferredList(preferredSSIDList);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// Returns whatever list the callee holds or builds; the proxy keeps no state of its own
        /// between the set and get calls.
        /// </summary>
        public System.Collections.Generic.List<string> GetNetworkSSIDPreferredList()
        {
            if (_GetNetworkSSIDPreferredList36252347 == null)
            {
                _GetNetworkSSIDPreferredList36252347 = GetMethodInfo(typeof(INetwork), "GetNetworkSSIDPreferredList", new System.Type[] { });
            }
            var p = BeforeMethod(_GetNetworkSSIDPreferredList36252347);
            try
            {
                return this.CalleeContract.GetNetworkSSIDPreferredList();
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// Returns the callee's ordered list of TrafficType values without changing their order.
        /// </summary>
        public System.Collections.Generic.List<TrafficType> GetNetworkTrafficPriority()
        {
            if (_GetNetworkTrafficPriority46738440 == null)
            {
                _GetNetworkTrafficPriority46738440 = GetMethodInfo(typeof(INetwork), "GetNetworkTrafficPriority", new System.Type[] { });
            }
            var p = BeforeMethod(_GetNetworkTrafficPriority46738440);
            try
            {
                return this.CalleeContract.GetNetworkTrafficPriority();
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// The ordered list is forwarded by reference; since the method returns nothing, the
        /// callee's work is observable only through its own state or later calls.
        /// </summary>
        public void SetNetworkTrafficPriority(System.Collections.Generic.List<TrafficType> trafficTypeOrderedList)
        {
            if (_SetNetworkTrafficPriority28380359 == null)
            {
                // The Type array names List<TrafficType>, the parameter type of this member.
                _SetNetworkTrafficPriority28380359 = GetMethodInfo(typeof(INetwork), "SetNetworkTrafficPriority", new System.Type[] { typeof(System.Collections.Generic.List<TrafficType>) });
            }
            var p = BeforeMethod(_SetNetworkTrafficPriority28380359);
            try
            {
                this.CalleeContract.SetNetworkTrafficPriority(trafficTypeOrderedList);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// The diagnostics string is produced entirely by the callee; the proxy only wraps the call
        /// with the hooks.
        /// </summary>
        public string GetNetworkWiFiDiags()
        {
            if (_GetNetworkWiFiDiags3107384 == null)
            {
                _GetNetworkWiFiDiags3107384 = GetMethodInfo(typeof(INetwork), "GetNetworkWiFiDiags", new System.Type[] { });
            }
            var p = BeforeMethod(_GetNetworkWiFiDiags3107384);
            try
            {
                return this.CalleeContract.GetNetworkWiFiDiags();
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// Returns the callee's APSwitchGainInfo value; the proxy does not look inside it.
        /// </summary>
        public RalveZa.Contract.Network.APSwitchGainInfo GetAPSwitchGainInfo()
        {
            if (_GetAPSwitchGainInfo55634331 == null)
            {
                _GetAPSwitchGainInfo55634331 = GetMethodInfo(typeof(INetwork), "GetAPSwitchGainInfo", new System.Type[] { });
            }
            var p = BeforeMethod(_GetAPSwitchGainInfo55634331);
            try
            {
                return this.CalleeContract.GetAPSwitchGainInfo();
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// The same OnUserAction forwarding as in the other proxies, with its MethodInfo resolved
        /// against INetwork.
        /// </summary>
        public void OnUserAction(RalveZa.Contract.Toast.ActionInfo actionInfo)
        {
            if (_OnUserAction19891301 == null)
            {
                _OnUserAction19891301 = GetMethodInfo(typeof(INetwork), "OnUserAction", new System.Type[] { typeof(RalveZa.Contract.Toast.ActionInfo) });
            }
            var p = BeforeMethod(_OnUserAction19891301);
            try
            {
                ((IContract)this.CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// GetPluginState is the last of the ten members and follows the same cast-and-forward
        /// shape as the other proxies.
        /// </summary>
        public RalveZa.Contract.Common.PluginStateInfo GetPluginState()
        {
            if (_GetPluginState64478870 == null)
            {
                _GetPluginState64478870 = GetMethodInfo(typeof(INetwork), "GetPluginState", new System.Type[] { });
            }
            var p = BeforeMethod(_GetPluginState64478870);
            try
            {
                return ((IContract)this.CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(p);
            }
        }
    }

    /// <summary>
    /// Proxy for IDiscreteGraphics: it forwards only OnUserAction and GetPluginState, the two
    /// members every proxy here carries.
    /// </summary>
    internal sealed class DiscreteGraphicsProxy : Proxy<IDiscreteGraphics>, IDiscreteGraphics
    {
        private static MethodInfo _OnUserAction19891301;
        private static MethodInfo _GetPluginState64478870;
        public DiscreteGraphicsProxy(Type callerContractType, IDiscreteGraphics calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee)
        {
        }

        /// <summary>
        /// The ActionInfo argument goes to the callee unchanged, inside the
        /// BeforeMethod/AfterMethod bracket.
        /// </summary>
        public void OnUserAction(RalveZa.Contract.Toast.ActionInfo actionInfo)
        {
            if (_OnUserAction19891301 == null)
            {
                _OnUserAction19891301 = GetMethodInfo(typeof(IDiscreteGraphics), "OnUserAction", new System.Type[] { typeof(RalveZa.Contract.Toast.ActionInfo) });
            }
            var p = BeforeMethod(_OnUserAction19891301);
            try
            {
                ((IContract)this.CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// Returns the callee's plugin state; the MethodInfo lookup uses typeof(IDiscreteGraphics).
        /// </summary>
        public RalveZa.Contract.Common.PluginStateInfo GetPluginState()
        {
            if (_GetPluginState64478870 == null)
            {
                _GetPluginState64478870 = GetMethodInfo(typeof(IDiscreteGraphics), "GetPluginState", new System.Type[] { });
            }
            var p = BeforeMethod(_GetPluginState64478870);
            try
            {
                return ((IContract)this.CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(p);
            }
        }
    }

    /// <summary>
    /// Proxy for ILorveVan: four forwarded members of its own plus OnUserAction and GetPluginState.
    /// </summary>
    internal sealed class LorveVanProxy : Proxy<ILorveVan>, ILorveVan
    {
        private static MethodInfo _RetrieveBetaFeaturesList44354637;
        private static MethodInfo _SetGUIOnboardingComplete39299707;
        private static MethodInfo _GetGUIOnboardingComplete15171050;
        private static MethodInfo _StartSSBTimer42661339;
        private static MethodInfo _OnUserAction19891301;
        private static MethodInfo _GetPluginState64478870;
        public LorveVanProxy(Type callerContractType, ILorveVan calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee)
        {
        }

        /// <summary>
        /// The string array comes back from the callee as-is, so the caller gets the same array
        /// object the callee returned.
        /// </summary>
        public string[] RetrieveBetaFeaturesList()
        {
            if (_RetrieveBetaFeaturesList44354637 == null)
            {
                _RetrieveBetaFeaturesList44354637 = GetMethodInfo(typeof(ILorveVan), "RetrieveBetaFeaturesList", new System.Type[] { });
            }
            var p = BeforeMethod(_RetrieveBetaFeaturesList44354637);
            try
            {
                return this.CalleeContract.RetrieveBetaFeaturesList();
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// The flag is forwarded unchanged, and the bracket wraps the call even though nothing is
        /// returned.
        /// </summary>
        public void SetGUIOnboardingComplete(bool value)
        {
            if (_SetGUIOnboardingComplete39299707 == null)
            {
                // typeof(bool) matches the single bool parameter of this member.
                _SetGUIOnboardingComplete39299707 = GetMethodInfo(typeof(ILorveVan), "SetGUIOnboardingComplete", new System.Type[] { typeof(bool) });
            }
            var p = BeforeMethod(_SetGUIOnboardingComplete39299707);
            try
            {
                this.CalleeContract.SetGUIOnboardingComplete(value);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// Paired with the setter above; both read and write go to the callee, since the proxy
        /// stores nothing.
        /// </summary>
        public bool GetGUIOnboardingComplete()
        {
            if (_GetGUIOnboardingComplete15171050 == null)
            {
                _GetGUIOnboardingComplete15171050 = GetMethodInfo(typeof(ILorveVan), "GetGUIOnboardingComplete", new System.Type[] { });
            }
            var p = BeforeMethod(_GetGUIOnboardingComplete15171050);
            try
            {
                return this.CalleeContract.GetGUIOnboardingComplete();
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// All four arguments are forwarded in their declared order, with no range check on
        /// duration and no null check on the strings.
        /// </summary>
        public void StartSSBTimer(string type, string id, int duration, bool overwrite)
        {
            if (_StartSSBTimer42661339 == null)
            {
                // The Type array lists string, string, int, bool in the same order as the
                // parameters; a different order would identify a different signature.
                _StartSSBTimer42661339 = GetMethodInfo(typeof(ILorveVan), "StartSSBTimer", new System.Type[] { typeof(string), typeof(string), typeof(int), typeof(bool) });
            }
            var p = BeforeMethod(_StartSSBTimer42661339);
            try
            {
                this.CalleeContract.StartSSBTimer(type, id, duration, overwrite);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// OnUserAction for ILorveVan; its static field is separate from the ones with the same
        /// name in the other proxies.
        /// </summary>
        public void OnUserAction(RalveZa.Contract.Toast.ActionInfo actionInfo)
        {
            if (_OnUserAction19891301 == null)
            {
                _OnUserAction19891301 = GetMethodInfo(typeof(ILorveVan), "OnUserAction", new System.Type[] { typeof(RalveZa.Contract.Toast.ActionInfo) });
            }
            var p = BeforeMethod(_OnUserAction19891301);
            try
            {
                ((IContract)this.CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// The final ILorveVan member, resolved against typeof(ILorveVan) and called through
        /// IContract.
        /// </summary>
        public RalveZa.Contract.Common.PluginStateInfo GetPluginState()
        {
            if (_GetPluginState64478870 == null)
            {
                _GetPluginState64478870 = GetMethodInfo(typeof(ILorveVan), "GetPluginState", new System.Type[] { });
            }
            var p = BeforeMethod(_GetPluginState64478870);
            try
            {
                return ((IContract)this.CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(p);
            }
        }
    }

    /// <summary>
    /// Proxy for IClientAnnunciator: client registration, a listener query and message sending,
    /// plus the common two members.
    /// </summary>
    internal sealed class ClientAnnunciatorProxy : Proxy<IClientAnnunciator>, IClientAnnunciator
    {
        private static MethodInfo _RegisterClient20628321;
        private static MethodInfo _UnregisterClient61451230;
        private static MethodInfo _ListenersExist33183086;
        private static MethodInfo _SendMessage2048336;
        private static MethodInfo _OnUserAction19891301;
        private static MethodInfo _GetPluginState64478870;
        public ClientAnnunciatorProxy(Type callerContractType, IClientAnnunciator calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee)
        {
        }

        /// <summary>
        /// The descriptor is forwarded and the callee's ConnectionContext is returned unchanged.
        /// </summary>
        public RalveZa.Contract.ClientAnnunciator.ConnectionContext RegisterClient(RalveZa.Contract.ClientAnnunciator.ClientDescriptor descriptor)
        {
            if (_RegisterClient20628321 == null)
            {
                _RegisterClient20628321 = GetMethodInfo(typeof(IClientAnnunciator), "RegisterClient", new System.Type[] { typeof(RalveZa.Contract.ClientAnnunciator.ClientDescriptor) });
            }
            var p = BeforeMethod(_RegisterClient20628321);
            try
            {
                return this.CalleeContract.RegisterClient(descriptor);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// Takes the same descriptor type as RegisterClient; the bool result comes from the callee
        /// alone.
        /// </summary>
        public bool UnregisterClient(RalveZa.Contract.ClientAnnunciator.ClientDescriptor descriptor)
        {
            if (_UnregisterClient61451230 == null)
            {
                _UnregisterClient61451230 = GetMethodInfo(typeof(IClientAnnunciator), "UnregisterClient", new System.Type[] { typeof(RalveZa.Contract.ClientAnnunciator.ClientDescriptor) });
            }
            var p = BeforeMethod(_UnregisterClient61451230);
            try
            {
                return this.CalleeContract.UnregisterClient(descriptor);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// Answers only from the callee, with a fresh call each time; the proxy caches nothing but
        /// the MethodInfo.
        /// </summary>
        public bool ListenersExist()
        {
            if (_ListenersExist33183086 == null)
            {
                _ListenersExist33183086 = GetMethodInfo(typeof(IClientAnnunciator), "ListenersExist", new System.Type[] { });
            }
            var p = BeforeMethod(_ListenersExist33183086);
            try
            {
                return this.CalleeContract.ListenersExist();
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// The Message is forwarded and the callee's SendMessageResult comes back; a throw from the
        /// callee still passes through the finally block first.
        /// </summary>
        public RalveZa.Contract.ClientAnnunciator.SendMessageResult SendMessage(RalveZa.Contract.ClientAnnunciator.Message message)
        {
            if (_SendMessage2048336 == null)
            {
                // The Type array holds the Message type, the single parameter of SendMessage.
                _SendMessage2048336 = GetMethodInfo(typeof(IClientAnnunciator), "SendMessage", new System.Type[] { typeof(RalveZa.Contract.ClientAnnunciator.Message) });
            }
            var p = BeforeMethod(_SendMessage2048336);
            try
            {
                return this.CalleeContract.SendMessage(message);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// Forwards the user action to the annunciator callee through IContract.
        /// </summary>
        public void OnUserAction(RalveZa.Contract.Toast.ActionInfo actionInfo)
        {
            if (_OnUserAction19891301 == null)
            {
                _OnUserAction19891301 = GetMethodInfo(typeof(IClientAnnunciator), "OnUserAction", new System.Type[] { typeof(RalveZa.Contract.Toast.ActionInfo) });
            }
            var p = BeforeMethod(_OnUserAction19891301);
            try
            {
                ((IContract)this.CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// Plugin state for the annunciator callee, in the same shape as every other GetPluginState
        /// here.
        /// </summary>
        public RalveZa.Contract.Common.PluginStateInfo GetPluginState()
        {
            if (_GetPluginState64478870 == null)
            {
                _GetPluginState64478870 = GetMethodInfo(typeof(IClientAnnunciator), "GetPluginState", new System.Type[] { });
            }
            var p = BeforeMethod(_GetPluginState64478870);
            try
            {
                return ((IContract)this.CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(p);
            }
        }
    }

    /// <summary>
    /// Proxy for IBiosAttributes, limited to the two common members.
    /// </summary>
    internal sealed class BiosAttributesProxy : Proxy<IBiosAttributes>, IBiosAttributes
    {
        private static MethodInfo _OnUserAction19891301;
        private static MethodInfo _GetPluginState64478870;
        public BiosAttributesProxy(Type callerContractType, IBiosAttributes calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee)
        {
        }

        /// <summary>
        /// Lookup against typeof(IBiosAttributes), then the call through IContract inside the
        /// bracket.
        /// </summary>
        public void OnUserAction(RalveZa.Contract.Toast.ActionInfo actionInfo)
        {
            if (_OnUserAction19891301 == null)
            {
                _OnUserAction19891301 = GetMethodInfo(typeof(IBiosAttributes), "OnUserAction", new System.Type[] { typeof(RalveZa.Contract.Toast.ActionInfo) });
            }
            var p = BeforeMethod(_OnUserAction19891301);
            try
            {
                ((IContract)this.CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// GetPluginState for IBiosAttributes: the lookup is cached on first use and the value is
        /// returned from inside try.
        /// </summary>
        public RalveZa.Contract.Common.PluginStateInfo GetPluginState()
        {
            if (_GetPluginState64478870 == null)
            {
                _GetPluginState64478870 = GetMethodInfo(typeof(IBiosAttributes), "GetPluginState", new System.Type[] { });
            }
            var p = BeforeMethod(_GetPluginState64478870);
            try
            {
                return ((IContract)this.CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(p);
            }
        }
    }

    /// <summary>
    /// Proxy for IBiosAlert, with the same two-member shape as the BIOS attributes proxy.
    /// </summary>
    internal sealed class BiosAlertProxy : Proxy<IBiosAlert>, IBiosAlert
    {
        private static MethodInfo _OnUserAction19891301;
        private static MethodInfo _GetPluginState64478870;
        public BiosAlertProxy(Type callerContractType, IBiosAlert calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee)
        {
        }

        /// <summary>
        /// The ActionInfo is passed on unchanged; the hooks surround the call exactly as in the
        /// other proxies.
        /// </summary>
        public void OnUserAction(RalveZa.Contract.Toast.ActionInfo actionInfo)
        {
            if (_OnUserAction19891301 == null)
            {
                _OnUserAction19891301 = GetMethodInfo(typeof(IBiosAlert), "OnUserAction", new System.Type[] { typeof(RalveZa.Contract.Toast.ActionInfo) });
            }
            var p = BeforeMethod(_OnUserAction19891301);
            try
            {
                ((IContract)this.CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// Returns the BIOS alert callee's plugin state, with AfterMethod run before the value
        /// reaches the caller.
        /// </summary>
        public RalveZa.Contract.Common.PluginStateInfo GetPluginState()
        {
            if (_GetPluginState64478870 == null)
            {
                _GetPluginState64478870 = GetMethodInfo(typeof(IBiosAlert), "GetPluginState", new System.Type[] { });
            }
            var p = BeforeMethod(_GetPluginState64478870);
            try
            {
                return ((IContract)this.CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(p);
            }
        }
    }

    /// <summary>
    /// Proxy for IBattery, again only the two common members.
    /// </summary>
    internal sealed class BatteryProxy : Proxy<IBattery>, IBattery
    {
        private static MethodInfo _OnUserAction19891301;
        private static MethodInfo _GetPluginState64478870;
        public BatteryProxy(Type callerContractType, IBattery calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee)
        {
        }

        /// <summary>
        /// Battery OnUserAction: the first call resolves and caches the MethodInfo, later calls
        /// reuse it, and the call goes through IContract.
        /// </summary>
        public void OnUserAction(RalveZa.Contract.Toast.ActionInfo actionInfo)
        {
            if (_OnUserAction19891301 == null)
            {
                _OnUserAction19891301 = GetMethodInfo(typeof(IBattery), "OnUserAction", new System.Type[] { typeof(RalveZa.Contract.Toast.ActionInfo) });
            }
            var p = BeforeMethod(_OnUserAction19891301);
            try
            {
                ((IContract)this.CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(p);
            }
        }

        /// <summary>
        /// GetPluginState for IBattery: the same lazy lookup, the BeforeMethod value kept in p, and
        /// the return from inside try.
        /// </summary>
        public RalveZa.Contract.Common.PluginStateInfo GetPluginState()
        {
            if (_GetPluginState64478870 == null)
            {
                _GetPluginState64478870 = GetMethodInfo(typeof(IBattery), "GetPluginState", new System.Type[] { });
            }
            var p = BeforeMethod(_GetPluginState64478870);
            try
            {
                return ((IContract)this.CalleeContract).GetPluginState();
            }
            finally
            {
                // As everywhere here, AfterMethod receives the value that BeforeMethod produced
                // for this call and runs on both success and exception.
                AfterMethod(p);
            }
        }
    }
}
