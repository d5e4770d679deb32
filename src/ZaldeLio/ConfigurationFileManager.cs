/*
 * Forwards reading and setting the current profile, and downloading data files, to static methods
 * on BWCServiceController with true as the last argument, returning their results unchanged and
 * keeping no state.
 */
namespace ZaldeLio
{
    using System.Collections.Concurrent;

    internal class ConfigurationFileManager : IConfigurationFileManager
    {
        public bool GetCurrentProfile(out string strProfile)
        {
            return BWCServiceController.GetCurrentProfile(out strProfile, true);
        }
        public bool SetCurrentProfile(string strProfile)
        {
            return BWCServiceController.SetCurrentProfile(strProfile, true);
        }
        public bool DownloadDataFiles()
        {
            return BWCServiceController.DownloadDataFiles(true);
        }
    }
}
