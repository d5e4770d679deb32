/*
 * Chooses an installer for an execution item by its file extension: msi files get the msiexec
 * wrapper, exe files get the direct launcher, and zip files are rejected by throwing an exception.
 */
using Torritix.Client.Framework.AutoUpdate.Common;
using System.IO;

namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    public class InstallationFactory : IInstallationFactory
    {
        public IApplicationInstaller GetInstaller(ExecutionInfo item)
        {
            // Stays null for any other extension, including upper-case forms such as ".MSI",
            // because each comparison is exact and case-sensitive.
            IApplicationInstaller installer = null;
            if (Path.GetExtension(item.FilePath) == ".msi")
            {
                installer = new MsiPackageInstaller(item);
            }

            if (Path.GetExtension(item.FilePath) == ".exe")
            {
                installer = new ExePackageInstaller(item);
            }

            if (Path.GetExtension(item.FilePath) == ".zip")
            {
                throw new UnknownPackageTypeException("The given package type is not supported");
            }
            
            return installer;
        }
    }
}
