using System.Collections.Generic;
using RalveZa.Contract.AppPerformance;
using RalveZa.Contract.Common;
using RalveZa.Contract.Toast;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class AppPerformanceProxy : Proxy<IAppPerformance>, IAppPerformance
    {
        /// <summary>
        /// ContractProxyManager looks up this public (ClientInfo, ICommandRouter) constructor and
        /// compiles it into a factory; if the signature changes, CreateProxy throws
        /// InvalidProxyException.
        /// </summary>
        public AppPerformanceProxy(ClientInfo clientInfo, ICommandRouter commandRouter) : base(clientInfo, commandRouter) { }
        public List<AppProfile> ListProfiles()
        {
            // nameof ties the method string sent to the router to the C# name, so renaming this
            // method changes what the router is asked to run.
            return Execute<List<AppProfile>>(nameof(ListProfiles));
        }

        public bool EnableProfileByName(string profileName)
        {
            return Execute<bool>(nameof(EnableProfileByName), profileName);
        }

        public bool EnableProfileByGuid(string profileGuid)
        {
            return Execute<bool>(nameof(EnableProfileByGuid), profileGuid);
        }

        public bool DisableProfileByName(string profileName)
        {
            return Execute<bool>(nameof(DisableProfileByName), profileName);
        }

        public bool DisableProfileByGuid(string profileGuid)
        {
            return Execute<bool>(nameof(DisableProfileByGuid), profileGuid);
        }

        public AppProfile ImportProfile(string dpzFilePath)
        {
            return Execute<AppProfile>(nameof(ImportProfile), dpzFilePath);
        }

        public string ExportProfileByName(string profileName)
        {
            return Execute<string>(nameof(ExportProfileByName), profileName);
        }

        public string ExportProfileByGuid(string profileGuid)
        {
            return Execute<string>(nameof(ExportProfileByGuid), profileGuid);
        }

        public List<AppLearningData> ListLearningApplication()
        {
            return Execute<List<AppLearningData>>(nameof(ListLearningApplication));
        }

        public bool StartLearning(string profileName, string processName, int priority)
        {
            // Arguments travel by position in the array, so profileName, processName and priority
            // must keep this order; priority arrives boxed as an int.
            return Execute<bool>(nameof(StartLearning), profileName, processName, priority);
        }

        public bool PauseLearning(string profileName)
        {
            return Execute<bool>(nameof(PauseLearning), profileName);
        }

        public bool ResumeLearning(string profileName)
        {
            return Execute<bool>(nameof(ResumeLearning), profileName);
        }

        public bool SetAppPriorityByName(string profileName, int priority)
        {
            return Execute<bool>(nameof(SetAppPriorityByName), profileName, priority);
        }

        public bool SetAppPriorityByGuid(string profileGuid, int priority)
        {
            return Execute<bool>(nameof(SetAppPriorityByGuid), profileGuid, priority);
        }

        public bool DeleteProfileAndLearningByName(string profileName)
        {
            return Execute<bool>(nameof(DeleteProfileAndLearningByName), profileName);
        }

        public bool DeleteProfileAndLearningByGuid(string profileGuid)
        {
            return Execute<bool>(nameof(DeleteProfileAndLearningByGuid), profileGuid);
        }

        public Result RestoreToDefault(bool disableProfiles)
        {
            // The cast in Execute needs the router to return a Result or null; a reply of any
            // other type throws InvalidCastException.
            return Execute<Result>(nameof(RestoreToDefault), disableProfiles);
        }

        public string Help()
        {
            return Execute<string>(nameof(Help));
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            // The void overload discards whatever the router returns.
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }
    }
}
