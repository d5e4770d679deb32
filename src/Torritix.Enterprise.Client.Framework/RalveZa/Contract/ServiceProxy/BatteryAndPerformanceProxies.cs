/*
 * Wraps six contract interfaces in sealed proxy classes that sit between a caller and a callee
 * implementation. Every proxy method follows the same path. On first use it looks up the matching
 * interface member by name and parameter types and caches the MethodInfo in a static field of its
 * own class. It then calls BeforeMethod with that MethodInfo, forwards the arguments unchanged to
 * CalleeContract, and hands BeforeMethod's state to AfterMethod in a finally block. AfterMethod
 * therefore runs whether the callee returns or throws, and callee exceptions still reach the
 * caller. The proxies declare no instance fields, so the only state shared between calls is the
 * cached method metadata.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using RalveZa.Contract.AppPerformance;
using RalveZa.Contract.BatteryExtender;
using RalveZa.Contract.Common;
using RalveZa.Contract.DynamicCharge;
using RalveZa.Contract.MemoryPerformance;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Telemetry;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ServiceProxy
{
    /// <summary>
    /// Proxies ITelemetry and also exposes IContract. Its four static MethodInfo fields are shared
    /// by every TelemetryProxy instance, and each stays null until its own method is first called.
    /// </summary>
    internal sealed class TelemetryProxy : Proxy<ITelemetry>, ITelemetry, IContract
    {
        /// <summary>
        /// Each proxied member has its own cache field. A field is filled on the first call of its
        /// method and reused afterwards, so later calls skip the reflection lookup.
        /// </summary>
        static MethodInfo _Send15494260;
        static MethodInfo _SendConfigPolicyEvent25201034;
        static MethodInfo _OnUserAction44154877;
        static MethodInfo _GetPluginState57260689;
        
        /// <summary>
        /// All three arguments go straight to the Proxy base. This class adds no per-instance
        /// state, so two TelemetryProxy objects differ only in what the base holds.
        /// </summary>
        public TelemetryProxy(Type callerContractType, ITelemetry calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee) { }
        
        public bool Send(Event @event)
        {
            if (_Send15494260 == null)
            {
                // The lookup is keyed on the interface type, the member name and the exact
                // parameter type list, here a single Event. The list lets the lookup tell
                // overloads of the same name apart.
                _Send15494260 = GetMethodInfo(typeof(ITelemetry), "Send", new Type[] { typeof(Event) });
            }

            // BeforeMethod sits outside the try. If it throws, neither the callee nor AfterMethod
            // runs. Its returned state is used only as the argument to AfterMethod.
            var state = BeforeMethod(_Send15494260);
            try
            {
                // The return expression is evaluated first, then the finally block runs
                // AfterMethod, then the value goes back. For example, if the callee returns false,
                // AfterMethod has already run by the time the caller sees false.
                return CalleeContract.Send(@event);
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public bool SendConfigPolicyEvent()
        {
            if (_SendConfigPolicyEvent25201034 == null)
            {
                // An empty Type array selects the parameterless SendConfigPolicyEvent.
                _SendConfigPolicyEvent25201034 = GetMethodInfo(typeof(ITelemetry), "SendConfigPolicyEvent", new Type[] {  });
            }

            var state = BeforeMethod(_SendConfigPolicyEvent25201034);
            try
            {
                return CalleeContract.SendConfigPolicyEvent();
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public void OnUserAction(ActionInfo actionInfo)
        {
            if (_OnUserAction44154877 == null)
            {
                // The name is looked up on typeof(ITelemetry) even though the call below goes
                // through IContract. The cached MethodInfo is therefore whatever GetMethodInfo
                // resolves for that interface type.
                _OnUserAction44154877 = GetMethodInfo(typeof(ITelemetry), "OnUserAction", new Type[] { typeof(ActionInfo) });
            }

            var state = BeforeMethod(_OnUserAction44154877);
            // CalleeContract is cast to IContract before the call. A callee object that does not
            // implement IContract fails here with InvalidCastException, after BeforeMethod has
            // already run, and the finally block still calls AfterMethod.
            try
            {
                ((IContract)CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public PluginStateInfo GetPluginState()
        {
            if (_GetPluginState57260689 == null)
            {
                _GetPluginState57260689 = GetMethodInfo(typeof(ITelemetry), "GetPluginState", new Type[] {  });
            }

            var state = BeforeMethod(_GetPluginState57260689);
            try
            {
                // This uses the same IContract cast as OnUserAction. The PluginStateInfo comes
                // straight from the callee, so a null result passes through to the caller
                // untouched.
                return ((IContract)CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(state);
            }
        }
    }
	
    /// <summary>
    /// Only the two IContract members are proxied. These static fields are separate from
    /// TelemetryProxy's fields of the same names, because each sealed class declares its own.
    /// </summary>
    internal sealed class DynamicChargeProxy : Proxy<IDynamicCharge>, IDynamicCharge, IContract
    {
		static MethodInfo _OnUserAction44154877;
        static MethodInfo _GetPluginState57260689;
        
        public DynamicChargeProxy(Type callerContractType, IDynamicCharge calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee) { }
		
        public void OnUserAction(ActionInfo actionInfo)
        {
            if (_OnUserAction44154877 == null)
            {
                // The lookup uses typeof(IDynamicCharge) as the owning type, so this cache never
                // shares an entry with the other proxies' OnUserAction fields.
                _OnUserAction44154877 = GetMethodInfo(typeof(IDynamicCharge), "OnUserAction", new Type[] { typeof(ActionInfo) });
            }

            // The state returned here is paired with exactly one AfterMethod call below, whether
            // the forwarded call finishes or throws.
            var state = BeforeMethod(_OnUserAction44154877);
            try
            {
                ((IContract)CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public PluginStateInfo GetPluginState()
        {
            if (_GetPluginState57260689 == null)
            {
                _GetPluginState57260689 = GetMethodInfo(typeof(IDynamicCharge), "GetPluginState", new Type[] {  });
            }

            var state = BeforeMethod(_GetPluginState57260689);
            try
            {
                // The cast to IContract is needed because the call goes through that interface. A
                // callee lacking it throws InvalidCastException inside the try.
                return ((IContract)CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(state);
            }
        }
    }
	
    /// <summary>
    /// Follows the same two-member shape as DynamicChargeProxy, with lookups keyed on
    /// typeof(IBatteryExtender).
    /// </summary>
    internal sealed class BatteryExtenderProxy : Proxy<IBatteryExtender>, IBatteryExtender, IContract
    {
		static MethodInfo _OnUserAction44154877;
        static MethodInfo _GetPluginState57260689;
		
        public BatteryExtenderProxy(Type callerContractType, IBatteryExtender calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee) { }
		
        public void OnUserAction(ActionInfo actionInfo)
        {
            if (_OnUserAction44154877 == null)
            {
                // On the first call the field is null and the lookup runs. On the second and later
                // calls the cached value is reused.
                _OnUserAction44154877 = GetMethodInfo(typeof(IBatteryExtender), "OnUserAction", new Type[] { typeof(ActionInfo) });
            }

            var state = BeforeMethod(_OnUserAction44154877);
            try
            {
                ((IContract)CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public PluginStateInfo GetPluginState()
        {
            if (_GetPluginState57260689 == null)
            {
                // The empty type array matches the parameterless GetPluginState.
                _GetPluginState57260689 = GetMethodInfo(typeof(IBatteryExtender), "GetPluginState", new Type[] {  });
            }

            var state = BeforeMethod(_GetPluginState57260689);
            try
            {
                // The callee's PluginStateInfo is returned unchanged, with no checks or wrapping
                // added by the proxy.
                return ((IContract)CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(state);
            }
        }
    }

    /// <summary>
    /// Proxies the whole IAppPerformance surface plus IContract. Each of the twenty static fields
    /// backs exactly one method below, and all methods use the same lookup, BeforeMethod, forward,
    /// AfterMethod sequence.
    /// </summary>
    internal sealed class AppPerformanceProxy : Proxy<IAppPerformance>, IAppPerformance, IContract
    {
        static MethodInfo _ListProfiles20532748;
        static MethodInfo _EnableProfileByName36427438;
        static MethodInfo _EnableProfileByGuid61989602;
        static MethodInfo _DisableProfileByName36111336;
        static MethodInfo _DisableProfileByGuid47796992;
        static MethodInfo _ImportProfile28733801;
        static MethodInfo _ExportProfileByName35162213;
        static MethodInfo _ExportProfileByGuid45304115;
        static MethodInfo _ListLearningApplication10546451;
        static MethodInfo _StartLearning26162501;
        static MethodInfo _PauseLearning17591048;
        static MethodInfo _ResumeLearning16015262;
        static MethodInfo _SetAppPriorityByName16608326;
        static MethodInfo _SetAppPriorityByGuid23425600;
        static MethodInfo _DeleteProfileAndLearningByName12507852;
        static MethodInfo _DeleteProfileAndLearningByGuid14522153;
        static MethodInfo _RestoreToDefault48504985;
        static MethodInfo _Help40925275;
        static MethodInfo _OnUserAction44154877;
        static MethodInfo _GetPluginState57260689;

        /// <summary>
        /// No instance state is added here either; the callee and the activation callback are kept
        /// by the base.
        /// </summary>
        public AppPerformanceProxy(Type callerContractType, IAppPerformance calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee) { }

        public List<AppProfile> ListProfiles()
        {
            if (_ListProfiles20532748 == null)
            {
                // An empty type list selects the parameterless ListProfiles.
                _ListProfiles20532748 = GetMethodInfo(typeof(IAppPerformance), "ListProfiles", new Type[] { });
            }

            var state = BeforeMethod(_ListProfiles20532748);
            try
            {
                // The list is returned exactly as the callee built it. The proxy neither copies
                // nor filters it, so a null or empty list reaches the caller as is.
                return CalleeContract.ListProfiles();
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public bool EnableProfileByName(string profileName)
        {
            if (_EnableProfileByName36427438 == null)
            {
                // The ByName and ByGuid variants take the same single string parameter, so their
                // cached MethodInfos are told apart by member name alone.
                _EnableProfileByName36427438 = GetMethodInfo(typeof(IAppPerformance), "EnableProfileByName", new Type[] { typeof(string) });
            }

            var state = BeforeMethod(_EnableProfileByName36427438);
            try
            {
                // profileName is forwarded without checks. Null or empty names are left entirely
                // to the callee.
                return CalleeContract.EnableProfileByName(profileName);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public bool EnableProfileByGuid(string profileGuid)
        {
            if (_EnableProfileByGuid61989602 == null)
            {
                _EnableProfileByGuid61989602 = GetMethodInfo(typeof(IAppPerformance), "EnableProfileByGuid", new Type[] { typeof(string) });
            }

            var state = BeforeMethod(_EnableProfileByGuid61989602);
            try
            {
                // The proxy does not check that profileGuid parses as a GUID; any string,
                // including null, reaches the callee.
                return CalleeContract.EnableProfileByGuid(profileGuid);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public bool DisableProfileByName(string profileName)
        {
            if (_DisableProfileByName36111336 == null)
            {
                _DisableProfileByName36111336 = GetMethodInfo(typeof(IAppPerformance), "DisableProfileByName", new Type[] { typeof(string) });
            }

            var state = BeforeMethod(_DisableProfileByName36111336);
            try
            {
                // The bool result is the callee's own answer, returned after AfterMethod runs.
                return CalleeContract.DisableProfileByName(profileName);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public bool DisableProfileByGuid(string profileGuid)
        {
            if (_DisableProfileByGuid47796992 == null)
            {
                _DisableProfileByGuid47796992 = GetMethodInfo(typeof(IAppPerformance), "DisableProfileByGuid", new Type[] { typeof(string) });
            }

            var state = BeforeMethod(_DisableProfileByGuid47796992);
            try
            {
                return CalleeContract.DisableProfileByGuid(profileGuid);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public AppProfile ImportProfile(string dpzFilePath)
        {
            if (_ImportProfile28733801 == null)
            {
                // dpzFilePath is a plain string parameter, so the type list is { string }.
                _ImportProfile28733801 = GetMethodInfo(typeof(IAppPerformance), "ImportProfile", new Type[] { typeof(string) });
            }

            var state = BeforeMethod(_ImportProfile28733801);
            try
            {
                // The path goes to the callee untouched. Existence checks and file errors, if any,
                // happen in the callee, and any exception leaves after AfterMethod.
                return CalleeContract.ImportProfile(dpzFilePath);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public string ExportProfileByName(string profileName)
        {
            if (_ExportProfileByName35162213 == null)
            {
                _ExportProfileByName35162213 = GetMethodInfo(typeof(IAppPerformance), "ExportProfileByName", new Type[] { typeof(string) });
            }

            var state = BeforeMethod(_ExportProfileByName35162213);
            try
            {
                // The returned string is passed back unchanged, including null if the callee
                // returns it.
                return CalleeContract.ExportProfileByName(profileName);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public string ExportProfileByGuid(string profileGuid)
        {
            if (_ExportProfileByGuid45304115 == null)
            {
                _ExportProfileByGuid45304115 = GetMethodInfo(typeof(IAppPerformance), "ExportProfileByGuid", new Type[] { typeof(string) });
            }

            var state = BeforeMethod(_ExportProfileByGuid45304115);
            try
            {
                return CalleeContract.ExportProfileByGuid(profileGuid);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public List<AppLearningData> ListLearningApplication()
        {
            if (_ListLearningApplication10546451 == null)
            {
                // The lookup is by name with no parameters; the name must match the interface
                // member exactly, including the singular Application.
                _ListLearningApplication10546451 = GetMethodInfo(typeof(IAppPerformance), "ListLearningApplication", new Type[] { });
            }

            var state = BeforeMethod(_ListLearningApplication10546451);
            try
            {
                return CalleeContract.ListLearningApplication();
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public bool StartLearning(string profileName, string processName, int priority)
        {
            if (_StartLearning26162501 == null)
            {
                // The type list has three entries in declaration order: string, string, int. The
                // lookup matches them against the member's parameters, so a different order would
                // describe a different signature.
                _StartLearning26162501 = GetMethodInfo(typeof(IAppPerformance), "StartLearning", new Type[] { typeof(string), typeof(string), typeof(int) });
            }

            var state = BeforeMethod(_StartLearning26162501);
            try
            {
                // priority is forwarded as given with no range check here. For example, a negative
                // value reaches the callee unchanged.
                return CalleeContract.StartLearning(profileName, processName, priority);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public bool PauseLearning(string profileName)
        {
            if (_PauseLearning17591048 == null)
            {
                _PauseLearning17591048 = GetMethodInfo(typeof(IAppPerformance), "PauseLearning", new Type[] { typeof(string) });
            }

            var state = BeforeMethod(_PauseLearning17591048);
            try
            {
                // Pausing and resuming are both keyed on profileName only, and each has its own
                // cache field and lookup.
                return CalleeContract.PauseLearning(profileName);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public bool ResumeLearning(string profileName)
        {
            if (_ResumeLearning16015262 == null)
            {
                _ResumeLearning16015262 = GetMethodInfo(typeof(IAppPerformance), "ResumeLearning", new Type[] { typeof(string) });
            }

            var state = BeforeMethod(_ResumeLearning16015262);
            try
            {
                return CalleeContract.ResumeLearning(profileName);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public bool SetAppPriorityByName(string profileName, int priority)
        {
            if (_SetAppPriorityByName16608326 == null)
            {
                // The two-entry list { string, int } mirrors the parameters of
                // SetAppPriorityByName.
                _SetAppPriorityByName16608326 = GetMethodInfo(typeof(IAppPerformance), "SetAppPriorityByName", new Type[] { typeof(string), typeof(int) });
            }

            var state = BeforeMethod(_SetAppPriorityByName16608326);
            try
            {
                return CalleeContract.SetAppPriorityByName(profileName, priority);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public bool SetAppPriorityByGuid(string profileGuid, int priority)
        {
            if (_SetAppPriorityByGuid23425600 == null)
            {
                _SetAppPriorityByGuid23425600 = GetMethodInfo(typeof(IAppPerformance), "SetAppPriorityByGuid", new Type[] { typeof(string), typeof(int) });
            }

            var state = BeforeMethod(_SetAppPriorityByGuid23425600);
            try
            {
                // The Guid form uses the same { string, int } parameter types as the Name form;
                // only the member name differs in the lookup.
                return CalleeContract.SetAppPriorityByGuid(profileGuid, priority);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public bool DeleteProfileAndLearningByName(string profileName)
        {
            if (_DeleteProfileAndLearningByName12507852 == null)
            {
                _DeleteProfileAndLearningByName12507852 = GetMethodInfo(typeof(IAppPerformance), "DeleteProfileAndLearningByName", new Type[] { typeof(string) });
            }

            var state = BeforeMethod(_DeleteProfileAndLearningByName12507852);
            try
            {
                // The deletion itself happens in the callee. The proxy adds only the BeforeMethod
                // and AfterMethod bracket around it.
                return CalleeContract.DeleteProfileAndLearningByName(profileName);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public bool DeleteProfileAndLearningByGuid(string profileGuid)
        {
            if (_DeleteProfileAndLearningByGuid14522153 == null)
            {
                _DeleteProfileAndLearningByGuid14522153 = GetMethodInfo(typeof(IAppPerformance), "DeleteProfileAndLearningByGuid", new Type[] { typeof(string) });
            }

            var state = BeforeMethod(_DeleteProfileAndLearningByGuid14522153);
            try
            {
                return CalleeContract.DeleteProfileAndLearningByGuid(profileGuid);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public Result RestoreToDefault(bool disableProfiles)
        {
            if (_RestoreToDefault48504985 == null)
            {
                // disableProfiles is a plain bool, so the type list is { bool }.
                _RestoreToDefault48504985 = GetMethodInfo(typeof(IAppPerformance), "RestoreToDefault", new Type[] { typeof(bool) });
            }

            var state = BeforeMethod(_RestoreToDefault48504985);
            try
            {
                // Both true and false are forwarded unchanged, and the Result object comes back
                // from the callee as is.
                return CalleeContract.RestoreToDefault(disableProfiles);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public string Help()
        {
            if (_Help40925275 == null)
            {
                _Help40925275 = GetMethodInfo(typeof(IAppPerformance), "Help", new Type[] { });
            }

            var state = BeforeMethod(_Help40925275);
            try
            {
                // The string result comes from the callee; the proxy neither builds nor alters it.
                return CalleeContract.Help();
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            if (_OnUserAction44154877 == null)
            {
                _OnUserAction44154877 = GetMethodInfo(typeof(IAppPerformance), "OnUserAction", new Type[] { typeof(ActionInfo) });
            }

            var state = BeforeMethod(_OnUserAction44154877);
            try
            {
                ((IContract)CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(state);
            }
        }

        public PluginStateInfo GetPluginState()
        {
            if (_GetPluginState57260689 == null)
            {
                _GetPluginState57260689 = GetMethodInfo(typeof(IAppPerformance), "GetPluginState", new Type[] { });
            }

            var state = BeforeMethod(_GetPluginState57260689);
            try
            {
                // GetPluginState also goes through IContract, with the same cast requirement as
                // OnUserAction.
                return ((IContract)CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(state);
            }
        }
    }
    /// <summary>
    /// Proxies only the IContract members for IMemoryPerformance, keyed on
    /// typeof(IMemoryPerformance).
    /// </summary>
    internal sealed class MemoryPerformanceProxy : Proxy<IMemoryPerformance>, IMemoryPerformance, IContract
	{
		static MethodInfo _OnUserAction44154877;
        static MethodInfo _GetPluginState57260689;
		
		public MemoryPerformanceProxy(Type callerContractType, IMemoryPerformance calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee) { }
		
        public void OnUserAction(ActionInfo actionInfo)
        {
            if (_OnUserAction44154877 == null)
            {
                // On the first call this lookup fills the field, and later calls on any
                // MemoryPerformanceProxy reuse it.
                _OnUserAction44154877 = GetMethodInfo(typeof(IMemoryPerformance), "OnUserAction", new Type[] { typeof(ActionInfo) });
            }

            var state = BeforeMethod(_OnUserAction44154877);
            try
            {
                ((IContract)CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public PluginStateInfo GetPluginState()
        {
            if (_GetPluginState57260689 == null)
            {
                _GetPluginState57260689 = GetMethodInfo(typeof(IMemoryPerformance), "GetPluginState", new Type[] {  });
            }

            var state = BeforeMethod(_GetPluginState57260689);
            try
            {
                // The PluginStateInfo is returned directly after AfterMethod, with no added
                // processing.
                return ((IContract)CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(state);
            }
        }
	}

    /// <summary>
    /// Implements ISettings together with ISettingsDescriptor closed over SettingsItem and
    /// ExpressionNode. The seven settings members are forwarded through a cast of CalleeContract to
    /// that descriptor type, and the two IContract members through a cast to IContract.
    /// </summary>
    internal sealed class SettingsProxy : Proxy<ISettings>, ISettings, ISettingsDescriptor<SettingsItem, Serialize.Linq.Nodes.ExpressionNode>, IContract
    {
        static MethodInfo _SetValue32878916;
        static MethodInfo _SetMetadata5559553;
        static MethodInfo _GetValue5380096;
        static MethodInfo _GetItem8153474;
        static MethodInfo _GetItemList48890053;
        static MethodInfo _GetItemListWithSearchString35478794;
        static MethodInfo _GetItemListWithFilter673170;
        static MethodInfo _OnUserAction44154877;
        static MethodInfo _GetPluginState57260689;
        
        /// <summary>
        /// As with the other proxies, the constructor only passes its arguments to the base.
        /// </summary>
        public SettingsProxy(Type callerContractType, ISettings calleeContract, Action<Type> activateCallee) : base(callerContractType, calleeContract, activateCallee) { }
        
        public Result SetValue(SettingsName name, object value)
        {
            if (_SetValue32878916 == null)
            {
                // value is typed object, so value types arrive boxed. The type list names
                // typeof(object) to match that declared parameter, not the runtime type of value.
                _SetValue32878916 = GetMethodInfo(typeof(ISettings), "SetValue", new Type[] { typeof(SettingsName), typeof(object) });
            }

            var state = BeforeMethod(_SetValue32878916);
            try
            {
                // The callee is cast to the descriptor interface before the call. A callee
                // implementing ISettings but not this descriptor type throws InvalidCastException
                // here, and AfterMethod still runs.
                return ((ISettingsDescriptor<SettingsItem, Serialize.Linq.Nodes.ExpressionNode>)CalleeContract).SetValue(name, value);
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public Result SetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
        {
            if (_SetMetadata5559553 == null)
            {
                // The two-entry list { SettingsName, SettingsBaseItemMetadata } identifies
                // SetMetadata by its exact parameter types.
                _SetMetadata5559553 = GetMethodInfo(typeof(ISettings), "SetMetadata", new Type[] { typeof(SettingsName), typeof(SettingsBaseItemMetadata) });
            }

            var state = BeforeMethod(_SetMetadata5559553);
            try
            {
                return ((ISettingsDescriptor<SettingsItem, Serialize.Linq.Nodes.ExpressionNode>)CalleeContract).SetMetadata(name, metadata);
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public object GetValue(SettingsName name)
        {
            if (_GetValue5380096 == null)
            {
                _GetValue5380096 = GetMethodInfo(typeof(ISettings), "GetValue", new Type[] { typeof(SettingsName) });
            }

            var state = BeforeMethod(_GetValue5380096);
            try
            {
                // The value comes back as object, exactly as the callee returns it. Callers must
                // cast or unbox it themselves.
                return ((ISettingsDescriptor<SettingsItem, Serialize.Linq.Nodes.ExpressionNode>)CalleeContract).GetValue(name);
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public SettingsItem GetItem(SettingsName name)
        {
            if (_GetItem8153474 == null)
            {
                _GetItem8153474 = GetMethodInfo(typeof(ISettings), "GetItem", new Type[] { typeof(SettingsName) });
            }

            var state = BeforeMethod(_GetItem8153474);
            try
            {
                // The lookup and the call both use the single SettingsName parameter, and the
                // SettingsItem is returned unchanged.
                return ((ISettingsDescriptor<SettingsItem, Serialize.Linq.Nodes.ExpressionNode>)CalleeContract).GetItem(name);
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public IReadOnlyList<SettingsItem> GetItemList()
        {
            if (_GetItemList48890053 == null)
            {
                // GetItemList has three overloads, each with its own cache field. The type list
                // picks the overload: empty here, { string } for the pattern form, and { string,
                // ExpressionNode } for the filter form.
                _GetItemList48890053 = GetMethodInfo(typeof(ISettings), "GetItemList", new Type[] {});
            }

            var state = BeforeMethod(_GetItemList48890053);
            try
            {
                return ((ISettingsDescriptor<SettingsItem, Serialize.Linq.Nodes.ExpressionNode>)CalleeContract).GetItemList();
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public IReadOnlyList<SettingsItem> GetItemList(string pattern)
        {
            if (_GetItemListWithSearchString35478794 == null)
            {
                // This has the same member name as the parameterless overload. Only the { string }
                // list keeps the two cached MethodInfos apart.
                _GetItemListWithSearchString35478794 = GetMethodInfo(typeof(ISettings), "GetItemList", new Type[] { typeof(string) });
            }

            var state = BeforeMethod(_GetItemListWithSearchString35478794);
            try
            {
                // pattern is forwarded as given, so null or empty patterns are handled, or
                // rejected, by the callee.
                return ((ISettingsDescriptor<SettingsItem, Serialize.Linq.Nodes.ExpressionNode>)CalleeContract).GetItemList(pattern);
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public IReadOnlyList<SettingsItem> GetItemList(string pattern, Serialize.Linq.Nodes.ExpressionNode metadataFilter)
        {
            if (_GetItemListWithFilter673170 == null)
            {
                // The filter overload's cache field is separate from the other two. Its lookup
                // names both string and ExpressionNode so it resolves the two-parameter member.
                _GetItemListWithFilter673170 = GetMethodInfo(typeof(ISettings), "GetItemList", new Type[] { typeof(string), typeof(Serialize.Linq.Nodes.ExpressionNode) });
            }

            var state = BeforeMethod(_GetItemListWithFilter673170);
            try
            {
                // metadataFilter is passed through as the ExpressionNode the caller supplied. The
                // proxy never evaluates or inspects it.
                return ((ISettingsDescriptor<SettingsItem, Serialize.Linq.Nodes.ExpressionNode>)CalleeContract).GetItemList(pattern, metadataFilter);
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public void OnUserAction(ActionInfo actionInfo)
        {
            if (_OnUserAction44154877 == null)
            {
                // This lookup is keyed on typeof(ISettings), matching the convention of every
                // other proxy in this class.
                _OnUserAction44154877 = GetMethodInfo(typeof(ISettings), "OnUserAction", new Type[] { typeof(ActionInfo) });
            }

            var state = BeforeMethod(_OnUserAction44154877);
            try
            {
                ((IContract)CalleeContract).OnUserAction(actionInfo);
            }
            finally
            {
                AfterMethod(state);
            }
        }
        
        public PluginStateInfo GetPluginState()
        {
            if (_GetPluginState57260689 == null)
            {
                _GetPluginState57260689 = GetMethodInfo(typeof(ISettings), "GetPluginState", new Type[] {  });
            }

            var state = BeforeMethod(_GetPluginState57260689);
            try
            {
                // The IContract cast applies here too, and the callee's PluginStateInfo is
                // returned after AfterMethod runs.
                return ((IContract)CalleeContract).GetPluginState();
            }
            finally
            {
                AfterMethod(state);
            }
        }
    }
}
