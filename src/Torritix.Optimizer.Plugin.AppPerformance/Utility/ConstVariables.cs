/*
 * Collects the plugin name, the folder names used to build its data paths, and the profile schema
 * version, which is fixed at 1.0.0.0.
 */
using System;

namespace RalveZa.Plugin.AppPerformance.Utility
{
    public class ConstVariables
    {
        public const string PLUGIN_NAME = "AppPerformance";
        public const string PLUGINS_DIR = "Plugins";
        public const string TEMP_FOLDER = "Temp";
        public const string EXPORTED_FOLDER = "Exported";
        public const string TELEMETRY_FOLDER = "Telemetry";

        public static readonly Version PROFILE_SCHEMA_VERSION = new Version(1, 0, 0, 0);
    }
} // namespace RalveZa.Plugin.AppPerformance.Utility
