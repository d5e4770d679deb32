// Stands in for System.Management.Instrumentation.DefaultManagementInstaller: the installer class installutil runs to
// register a provider assembly with WMI; this machine has no WMI to register with, so it installs nothing.
using System.Configuration.Install;

namespace System.Management.Instrumentation
{
    public class DefaultManagementInstaller : Installer
    {
    }
}
