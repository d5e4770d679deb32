using System.IO;
using Torritix.Pla.P1.Common.Dto;

namespace Torritix.Pla.P1.MessageClient
{
    /// <summary>
    /// Holds the shutdown policy saved under the client's folder.
    /// </summary>
    internal static class ServicePolicyHelper
    {
        internal static ShutdownPolicy _shutdownPolicy;

        /// <summary>
        /// Loads the policy saved in any API-key folder under <paramref name="path"/>, the one in force if any.
        /// </summary>
        internal static void LoadShutdownPolicy(string path)
        {
            ShutdownPolicy policy = null;
            if (Directory.Exists(path))
            {
                foreach (string file in Directory.GetFiles(path, SettingHelper.GetShutdownPolicyFileName(), SearchOption.AllDirectories))
                {
                    ShutdownPolicy saved = FileHelper.GetErrorProfileFromFile(file);
                    if (saved != null && (policy == null || !saved.HasExpired))
                    {
                        policy = saved;
                    }
                }
            }

            _shutdownPolicy = policy;
        }
    }
}
