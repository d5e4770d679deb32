using System.Reflection;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Selector;
using Torritix.Obviria.Configuration.Storage;

namespace NetworkPlugin.Settings
{
    /// <summary>
    /// Keeps the Network plugin's <see cref="Settings"/> in Network.cfg in the service's data folder.
    /// </summary>
    internal static class Persist
    {
        private static readonly string _FileName = "Network.cfg";

        private static bool _Initialized;

        /// <summary>
        /// Reads the settings from the file from now on (once).
        /// </summary>
        public static void Initialize()
        {
            if (_Initialized)
            {
                return;
            }

            XmlFileStorage storage = new XmlFileStorage(LorveVan.ApplicationData.GetLocalPathName(_FileName));
            ConfigManager.Configure(typeof(Settings), new FirstReadLastWriteSelector(storage), true);
            _Initialized = true;
        }

        /// <summary>
        /// Reads every setting (its default where it was never set) and writes it to the file.
        /// </summary>
        public static void PullAndSaveSettings()
        {
            foreach (PropertyInfo property in typeof(Settings).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                object item = property.GetValue(null);
                PropertyInfo value = item?.GetType().GetProperty("Value");
                if (value != null && value.CanWrite)
                {
                    value.SetValue(item, value.GetValue(item));
                }
            }
        }
    }
}
