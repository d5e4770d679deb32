using System;
using System.Threading;
using Torritix.Client.Framework.AutoUpdate.Interfaces;

namespace Torritix.Client.Framework.AutoUpdate.Common
{
    public static class HelperMethods
    {
        /// <summary>
        /// The mutex Windows Installer holds while an installation runs.
        /// </summary>
        private const string _MsiExecuteMutex = "Global\\_MSIExecute";

        public static Architecture GetOsArchitecture()
        {
            return Environment.Is64BitOperatingSystem ? Architecture.X64 : Architecture.X86;
        }

        /// <summary>
        /// Waits up to <paramref name="timeout"/> ms for Windows Installer to be free.
        /// </summary>
        public static bool IsMsiExecFree(int timeout)
        {
            if (!Mutex.TryOpenExisting(_MsiExecuteMutex, out Mutex mutex))
            {
                return true;
            }

            using (mutex)
            {
                try
                {
                    if (!mutex.WaitOne(timeout))
                    {
                        return false;
                    }
                }
                catch (AbandonedMutexException)
                {
                }
                mutex.ReleaseMutex();
                return true;
            }
        }

        /// <summary>
        /// -1 means the installer did not run.
        /// </summary>
        public static InstallStatus InterpretInstallerExitCode(int exitCode)
        {
            switch (exitCode)
            {
                case (int)MsiReturnCodes.Success:
                    return InstallStatus.NoRebootRequired;
                case (int)MsiReturnCodes.REBOOT_SCHEDULED:
                case (int)MsiReturnCodes.ERROR_SHELLEXEC_CANNOT_FIND_LIST:
                    return InstallStatus.RebootRequired;
                case -1:
                    return InstallStatus.Incomplete;
                default:
                    return InstallStatus.Failed;
            }
        }
    }
}
