using Microsoft.Win32;

namespace Torritix.Client.Framework.Common
{
    public static class RegistryHelper
    {
        /// <summary>
        /// Reads a string value of an open key; the default when the key or the value is absent.
        /// </summary>
        public static string GetRegKeyString(RegistryKey key, string name, string defaultValue)
        {
            return key?.GetValue(name) as string ?? defaultValue;
        }
    }
}
