namespace Torritix.Client.Framework.AutoUpdate.Common
{
    /// <summary>
    /// Exit codes of msiexec and of the installers run by the update manager.
    /// </summary>
    public enum MsiReturnCodes
    {
        Success = 0,
        ERROR_ALREADY_RUNNING = 1056,
        ERROR_INSTALL_FAILURE = 1603,
        ERROR_INSTALL_ALREADY_RUNNING = 1618,
        ERROR_INSTALL_PACKAGE_INVALID = 1620,
        ERROR_INSTALL_ALREADY_INSTALLED = 1638,
        // Installed, and the installer has started a restart
        ERROR_SHELLEXEC_CANNOT_FIND_LIST = 1641,
        ERROR_PATCH_PACKAGE_REJECTED = 1643,
        REBOOT_SCHEDULED = 3010,
    }
}
