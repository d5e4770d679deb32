using Microsoft.Win32;
using Torritix.Client.Framework.AutoUpdate.Interfaces;

namespace Torritix.Client.Framework.AutoUpdate.Common.Utilities
{
    public static class RegistryHelper
    {
        /// <summary>
        /// HKEY_LOCAL_MACHINE in the registry view of the architecture.
        /// </summary>
        public static RegistryKey GetRegBaseKey(Architecture architecture)
        {
            var view = architecture == Architecture.X64 ? RegistryView.Registry64 : RegistryView.Registry32;
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view);
        }
    }
}
