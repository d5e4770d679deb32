using System.Collections.Generic;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{
    /// <summary>
    /// Delete profile delegate
    /// </summary>
    /// <param name="profileName">Profile Name</param>
    /// <param name="processName">Process Name</param>
    public delegate void ProfileDeletedHandler(string profileName, string processName);

    /// <summary>
    /// Store profiles
    /// </summary>
    public interface IProfileStore
    {
        /// <summary>
        /// Delete event handler.  Upon profile deletes, we need to clear the learning queue of that profile.
        /// This event handler is used to communicate the profile deletes to the dynamic learning thread.
        /// </summary>
        event ProfileDeletedHandler ProfileDeletedEventHandler;

        /// <summary>
        /// Initializes the profile store
        /// </summary>
        void Initialize();

        /// <summary>
        /// Delete a profile
        /// </summary>
        /// <param name="profile">Profile to delete</param>
        bool DeleteProfile(Profile profile);

        /// <summary>
        /// Export profile that has the given guid
        /// </summary>
        /// <param name="profileGuid">Profile guid</param>
        string ExportProfile(System.Guid profileGuid);

        /// <summary>
        /// Get a list of all profiles
        /// </summary>
        /// <returns>List of all profiles</returns>
        List<Profile> GetAllProfiles();

        /// <summary>
        /// Gets a policy by the specified guid
        /// </summary>
        /// <param name="guid">The policy's guid to search for</param>
        /// <returns>The policy if found, else null</returns>
        Policy GetPolicyByGuid(System.Guid guid);

        /// <summary>
        /// Gets a profile by the specified guid
        /// </summary>
        /// <param name="guid">The profile's guid to search for</param>
        /// <returns>The profile if found, else null</returns>
        Profile GetProfileByGuid(System.Guid guid);

        /// <summary>
        /// Gets a profile by the specified name
        /// </summary>
        /// <param name="name">The profile's name to search for</param>
        /// <returns>The profile if found, else null</returns>
        Profile GetProfileByName(string name);

        /// <summary>
        /// Gets profiles by process name
        /// </summary>
        /// <param name="processName">The process name to search for</param>
        /// <returns>A list profiles associated with the given process, or an empty list if none found</returns>
        System.Collections.Generic.HashSet<Profile> GetProfilesByProcessName(string processName);

        /// <summary>
        /// Import profile from a given file path
        /// </summary>
        /// <param name="file">Profile config file</param>
        /// <returns>The profile that gets imported</returns>
        Profile ImportProfile(string file);

        /// <summary>
        /// Save a profile to config
        /// </summary>
        /// <param name="profile">Profile object</param>
        bool SaveProfile(Profile profile);
    }
}
