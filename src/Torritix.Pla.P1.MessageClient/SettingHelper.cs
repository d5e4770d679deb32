using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Torritix.Pla.P1.MessageClient.Exceptions;

namespace Torritix.Pla.P1.MessageClient
{
    /// <summary>
    /// The message client's fixed settings: file names, intervals and limits.
    /// </summary>
    public static class SettingHelper
    {
        /// <summary>
        /// The full path of the client's root folder, created if missing; a <see cref="FolderPathException"/> when it is empty or cannot be written.
        /// </summary>
        public static string GetFolderPath(string folderPath)
        {
            if (string.IsNullOrWhiteSpace(folderPath))
            {
                throw new FolderPathException("The message client folder path is empty.");
            }

            try
            {
                string path = Path.GetFullPath(Environment.ExpandEnvironmentVariables(folderPath));
                SecureFileHelper.CreateSecureDirectory(path);

                return path;
            }
            catch (Exception ex)
            {
                throw new FolderPathException(string.Format("The message client folder path '{0}' cannot be used: {1}", folderPath, ex.Message));
            }
        }

        /// <summary>
        /// The folder of one API key: the first 16 hex digits of the key's SHA-256.
        /// </summary>
        public static string GetSubFolderName(string apiKey)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(apiKey ?? string.Empty));

                return BitConverter.ToString(hash, 0, 8).Replace("-", string.Empty);
            }
        }

        public static string GetSettingsFileName() => "DeviceProfile.xml";

        public static string GetEventHubProfileName() => "EndPoint.dat";

        public static string GetShutdownPolicyFileName() => "ShutdownPolicy.dat";

        public static string GetWorkingFolderName() => "Working";

        public static string GetApplicationFileExtention() => ".app";

        public static string GetApiPath() => "api/EndPointInfo";

        public static string GetSchemaVersion() => "1.0";

        public static string GetOfflineExceptionName() => "Offline";

        public static int GetBatchSize() => 100;

        public static int GetBatchSendRetryCount() => 3;

        public static int GetMaxStoredMessages() => 10000;

        public static int GetDelayedStartTimeInSeconds() => 60;

        public static int GetMessageSchedulerIntervalInSeconds() => 300;

        public static int GetSendThresholdInSeconds() => 60;

        public static int GetProfileRefreshIntervalInSeconds() => 86400;

        public static int GetProfileRefreshThresholdInSeconds() => 604800;
    }
}
