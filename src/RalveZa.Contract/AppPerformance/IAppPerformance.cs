using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RalveZa.Contract.AppPerformance
{
    /// <summary>
    /// App Performance Profile type.   Dynamic is to represent a Learned profile. 
    /// </summary>
    [Serializable]
    [DataContract(Name = nameof(AppProfileType))]
    public enum AppProfileType
    {
        [EnumMember]
        Static,
        [EnumMember]
        Dynamic,
        [EnumMember]
        Snapshot,
    }
    /// <summary>
    /// App Performance Profile execution state 
    /// </summary>
    [Serializable]
    [DataContract(Name = nameof(AppProfileExecutionState))]
    public enum AppProfileExecutionState
    {
        [EnumMember]
        NotExecuting,
        [EnumMember]
        Executing,
        [EnumMember]
        ExecutionError,
        [EnumMember(Value = "ExecutingComplete")]
        ExecutionComplete,
        [EnumMember]
        ExecutionPartialComplete,
        [EnumMember]
        ExecutionConflicted
    }

    /// <summary>
    /// Learning Application Status 
    /// </summary>

    [Serializable]
    [DataContract(Name = nameof(LearningAppStatus))]
    public enum LearningAppStatus
    {
        [EnumMember]
        Unknown,
        [EnumMember]
        Learning,
        [EnumMember]
        LearningPaused,
        [EnumMember]
        LearningComplete,
        [EnumMember]
        ScoreCalculating,
        [EnumMember]
        Optimized,
        [EnumMember]
        Disabled,
    }

    /// <summary>
    /// App performance contract
    /// </summary>
    public interface IAppPerformance : IContract
    {
        /// <summary>
        /// GetAppProfileList
        /// </summary>
        /// <returns>List of AppProfile</returns>
        List<AppProfile> ListProfiles();

        /// <summary>
        /// EnableProfile_ByName
        /// </summary>
        /// <param name="profileName">Profile Name</param>
        /// <returns>bool</returns>
        bool EnableProfileByName(string profileName);

        /// <summary>
        /// EnableProfile_ByGuid
        /// </summary>
        /// <param name="profileGuid">profileGuid</param>
        /// <returns>bool</returns>
        bool EnableProfileByGuid(string profileGuid);

        /// <summary>
        /// DisableProfile_ByName
        /// </summary>
        /// <param name="profileName">Profile Name</param>
        /// <returns>bool</returns>
        bool DisableProfileByName(string profileName);

        /// <summary>
        /// DisableProfile_ByGuid
        /// </summary>
        /// <param name="profileGuid">Profile Guid</param>
        /// <returns>bool</returns>
        bool DisableProfileByGuid(string profileGuid);

        /// <summary>
        /// Method to import a profile from Dpz file to Profiles folder.
        /// </summary>
        /// <param name="dpzFilePath">Dpz file to import</param>
        /// <returns>AppProfile</returns>
        AppProfile ImportProfile(string dpzFilePath);

        /// <summary>
        /// Export a profile from Profiles folder as a Dpz file.
        /// </summary>
        /// <param name="profileName">profile to export</param>
        /// <returns>the full path of the exported Dpz file</returns>
        string ExportProfileByName(string profileName);

        /// <summary>
        /// Export a profile from Profiles folder as a Dpz file.
        /// </summary>
        /// <param name="profileGuid">profile guid to export</param>
        /// <returns>the full path of the exported Dpz file</returns>
        string ExportProfileByGuid(string profileGuid);

        /// <summary>
        /// List learning applications
        /// </summary>
        /// <returns></returns>
        List<AppLearningData> ListLearningApplication();

        /// <summary>
        /// Start learning
        /// </summary>
        /// <param name="profileName">profile name</param>
        /// <param name="processName">executable process name</param>
        /// <param name="priority">default Normal</param>
        /// <returns>succeeded or not</returns>
        bool StartLearning(string profileName, string processName, int priority = 1);

        /// <summary>
        /// Pause learning
        /// </summary>
        /// <param name="profileName">profile name</param>
        /// <returns>succeeded or not</returns>
        bool PauseLearning(string profileName);

        /// <summary>
        /// Resume learning
        /// </summary>
        /// <param name="profileName">profile name</param>
        /// <returns>succeeded or not</returns>
        bool ResumeLearning(string profileName);

        /// <summary>
        /// SetAppPriority - Set the app priority (is a favorite or not)
        /// </summary>
        /// <param name="profileName">profile name</param>
        /// <param name="priority">app performance only supports 2 applications at the same time</param>
        /// <returns>bool</returns>
        bool SetAppPriorityByName(string profileName, int priority);


        /// <summary>
        /// SetAppPriority - Set the app priority (is a favorite or not)
        /// </summary>
        /// <param name="profileGuid">profile Guid</param>
        /// <param name="priority">app performance only support 2 applications at the same time</param>
        /// <returns>bool</returns>
        bool SetAppPriorityByGuid(string profileGuid, int priority);

        /// <summary>
        /// DeleteProfileAndLearning
        /// </summary>
        /// <param name="profileName">profile name</param>
        /// <returns>bool</returns>
        bool DeleteProfileAndLearningByName(string profileName);

        /// <summary>
        /// DeleteProfileAndLearning
        /// </summary>
        /// <param name="profileGuid">profile guid</param>
        /// <returns>bool</returns>
        bool DeleteProfileAndLearningByGuid(string profileGuid);

        /// <summary>
        /// Restore App Performance to default.
        /// 
        /// This will:
        ///     1. Delete all profiles that are not Snapshot
        ///     2. Re-enable the default profiles to Profiles directory.
        ///     3. Rescan all the Microsoft Apps / Toast Apps
        /// </summary>
        /// <param name="disableProfiles">Restore to Default. Only disable profiles and delete score</param>
        /// <returns></returns>
        Result RestoreToDefault(bool disableProfiles = true);

        /// <summary>
        /// Request some operational help info
        /// </summary>
        /// <returns>string with info</returns>
        string Help();
    }
}
