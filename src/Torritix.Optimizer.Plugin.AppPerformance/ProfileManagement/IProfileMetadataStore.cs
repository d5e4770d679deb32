using System;

namespace RalveZa.Plugin.AppPerformance.ProfileManagement
{
    /// <summary>
        /// Store profile metadata
        /// </summary>
    public interface IProfileMetadataStore
    {
        /// <summary>
        /// Initializes the profile metadata store
        /// </summary>
        void Initialize();

        /// <summary>
        /// Delete the profile metadata
        /// </summary>
        /// <param name="profileGuid">Profile Guid</param>
        bool DeleteMetadataByGuid(Guid profileGuid);

        /// <summary>
        /// Gets a profile metadata by the specified guid
        /// </summary>
        /// <param name="profileGuid">The profile to search for</param>
        /// <returns>The profile metadata if found, else null</returns>
        ProfileMetadata GetMetadataByGuid(Guid profileGuid);

        /// <summary>
        /// Save a profile metadata
        /// </summary>
        /// <param name="profileMetadata">Profile metadata</param>
        bool SaveMetadata(ProfileMetadata profileMetadata);
    }
}
