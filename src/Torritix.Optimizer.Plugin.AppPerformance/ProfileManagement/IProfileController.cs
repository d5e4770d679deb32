using System.Collections.Generic;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{
    /// <summary>
    /// Handles the profile execution process
    /// </summary>
    public interface IProfileController
    {
        /// <summary>
        /// Apply settings from the profile
        /// </summary>
        /// <param name="profile">The profile</param>
        /// <returns>Profile apply status</returns>
        bool ApplyProfile(Profile profile);

        /// <summary>
        /// Disable a profile from the list of active profilesq
        /// </summary>
        /// <param name="profile">Profile to disable</param>
        /// <returns>Profile disable status</returns>
        bool Disable(Profile profile);

        /// <summary>
        /// Enable a profile and start executing profile actions
        /// </summary>
        /// <param name="profile">Profile to enable</param>
        /// <returns>Profile enable status</returns>
        bool Enable(Profile profile);

        /// <summary>
        /// Get a copy of the list of active profiles
        /// </summary>
        /// <returns>List of active profiles</returns>
        List<Profile> GetActiveProfiles();

        /// <summary>
        /// Is the profile enabled
        /// </summary>
        /// <param name="profile">The Profile to check</param>
        /// <returns>Whether the profile is enabled</returns>
        bool IsEnabled(Profile profile);

        /// <summary>
        /// Starts the profile controller and sets up the necessary resources to manage profile execution
        /// </summary>
        /// <returns>Start status</returns>
        bool Start();

        /// <summary>
        /// Stops the profile controller and releases all resources that are in use
        /// </summary>
        /// <returns>Stop status</returns>
        bool Stop();
    }
}
