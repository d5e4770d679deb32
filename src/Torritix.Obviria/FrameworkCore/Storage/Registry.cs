using System;
using Microsoft.Win32;


namespace Torritix.Obviria.FrameworkCore.Storage
{
    /// <summary>
    ///     Registry values addressed by one full path, <c>HKEY_…\Key\…\ValueName</c>.
    /// </summary>
    public static class Registry
    {

        public static object GetValue(string fullPath, object defaultValue)
        {

            Split(fullPath, out string keyName, out string valueName);

            return Microsoft.Win32.Registry.GetValue(keyName, valueName, defaultValue) ?? defaultValue;

        }

        public static void SetValue(string fullPath, object value, RegistryValueKind valueKind)
        {

            Split(fullPath, out string keyName, out string valueName);

            Microsoft.Win32.Registry.SetValue(keyName, valueName, value, valueKind);

        }

        public static void DeleteValue(string fullPath)
        {

            Split(fullPath, out string keyName, out string valueName);

            int hiveEnd = keyName.IndexOf('\\');
            RegistryKey hive = GetHive(hiveEnd < 0 ? keyName : keyName.Substring(0, hiveEnd));

            if (hiveEnd < 0)
            {
                hive.DeleteValue(valueName, false);
                return;
            }

            using (RegistryKey key = hive.OpenSubKey(keyName.Substring(hiveEnd + 1), true))
            {
                key?.DeleteValue(valueName, false);
            }

        }

        static void Split(string fullPath, out string keyName, out string valueName)
        {

            int index = fullPath.LastIndexOf('\\');
            if (index <= 0)
            {
                throw new ArgumentException($"'{fullPath}' names no registry key", nameof(fullPath));
            }

            keyName = fullPath.Substring(0, index);
            valueName = fullPath.Substring(index + 1);

        }

        static RegistryKey GetHive(string name)
        {

            switch (name.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE":
                    return Microsoft.Win32.Registry.LocalMachine;
                case "HKEY_CURRENT_USER":
                    return Microsoft.Win32.Registry.CurrentUser;
                case "HKEY_USERS":
                    return Microsoft.Win32.Registry.Users;
                case "HKEY_CLASSES_ROOT":
                    return Microsoft.Win32.Registry.ClassesRoot;
                case "HKEY_CURRENT_CONFIG":
                    return Microsoft.Win32.Registry.CurrentConfig;
                default:
                    throw new ArgumentException($"'{name}' is not a registry hive", nameof(name));
            }

        }

    }

}
