namespace RalveZa.Plugin.AppPerformance.Utility
{
    /// <summary>
    /// Performs operations with DPX files
    /// </summary>
    public interface IDpxFile
    {
        /// <summary>
        /// Load existing DPX file into a string
        /// </summary>
        /// <param name="dpxFilePath">Full path to the DPX file</param>
        /// <param name="content">The content of the DPX file</param>
        /// <returns>Load result</returns>
        bool Load(string dpxFilePath, out string content);

        /// <summary>
        /// Save and compress profile data to a file
        /// </summary>
        /// <param name="dpxFilePath">Full path to the DPX file</param>
        /// <param name="content">Profile data to compress and save</param>
        /// <returns>Save result</returns>
        bool Save(string dpxFilePath, string content);
    }
}
