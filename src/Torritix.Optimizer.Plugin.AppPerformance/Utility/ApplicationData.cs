using LorveVan;
using System.IO;

namespace RalveZa.Plugin.AppPerformance.Utility
{
    internal sealed class ApplicationData
    {
        /// <summary>
        /// Get the relative path for plugin data folder
        /// </summary>
        public static string PluginDataFolder => Path.Combine(_LocalFolder, ConstVariables.PLUGIN_NAME);

        /// <summary>
        /// Get the relative path for plugin temp folder
        /// </summary>
        public static string PluginTempDataFolder => Path.Combine(PluginDataFolder, ConstVariables.TEMP_FOLDER);

        /// <summary>
        /// Get the relative path for plugin exported folder
        /// </summary>
        public static string PluginExportedFolder => Path.Combine(PluginDataFolder, ConstVariables.EXPORTED_FOLDER);

        /// <summary>
        /// Get the plugin dependency folder.
        /// </summary>
        public static string PluginDependencyFolder => Path.Combine(LorveVan.ApplicationData.InstallFolder, ConstVariables.PLUGINS_DIR, ConstVariables.PLUGIN_NAME);

        /// <summary>
        /// Get the plugin telemetry folder.
        /// </summary>
        public static string PluginTelemetryFolder => Path.Combine(PluginDataFolder, ConstVariables.TELEMETRY_FOLDER);

        /// <summary>
        /// Read once when the type initialises, so the data, temp, exported and telemetry paths all
        /// share this base. The dependency folder instead reads InstallFolder on every access.
        /// </summary>
        private static readonly string _LocalFolder = LorveVan.ApplicationData.LocalFolder;
    }
}
