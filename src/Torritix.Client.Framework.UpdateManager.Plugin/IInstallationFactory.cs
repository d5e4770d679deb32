/*
 * Chooses an IApplicationInstaller to handle a given ExecutionInfo item.
 */
using Torritix.Client.Framework.AutoUpdate.Common;

namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    public interface IInstallationFactory
    {
        IApplicationInstaller GetInstaller(ExecutionInfo item);
    }
}
