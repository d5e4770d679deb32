/*
 * Describes an installer at AbsolutePath that accepts options and a silent flag, installs, and
 * reports its return code and reboot need.
 */
namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    public interface IApplicationInstaller
    {
        string AbsolutePath { get; }

        string CommandLineOptions { get; set; }

        int ReturnCode { get; }

        bool RunSilent { get; set; }

        bool InstallApplication();

        bool RebootRequired { get; }
    }
}
