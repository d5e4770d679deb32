/*
 * Loads plugin name lists from an XML config file into the static Plugins config class and serves
 * them through PluginSourcesManager. The constructor requires the file to exist, then resets
 * Plugins and imports the file into it. GetPlugins reads those shared static values, joins the
 * unlicensed and licensed names, removes blocked ones, and drops more names when a voice config
 * policy is "true". Because Plugins is static, every manager instance reads and reloads the same
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorveVan;
using ApplicationData = LorveVan.ApplicationData;
using Torritix.Obviria.Configuration;
using Torritix.Obviria.Configuration.Transform;
using Torritix.Obviria.Logger;

namespace RalveZa.PluginSources
{
    /// <summary>
    /// Each list reads a string array with an empty-array default and is filled by ReloadConfig's
    /// import.
    /// </summary>
    internal sealed class Plugins : Config<Plugins>
    {
        public static ConfigValue<string[]> Bootstrap
        {
            get { return Get<string[]>(new string[] { }); }
            set { Set(value); }
        }

        public static ConfigValue<string[]> Unlicensed
        {
            get { return Get<string[]>(new string[] { }); }
            set { Set(value); }
        }

        public static ConfigValue<string[]> Licensed
        {
            get { return Get<string[]>(new string[] { }); }
            set { Set(value); }
        }

        public static ConfigValue<string[]> Blocked
        {
            get { return Get<string[]>(new string[] { }); }
            set { Set(value); }
        }
    }

    public enum LicenseType
    {
        Trial,
        Premium
    }

    public interface IPluginSourcesManager
    {
        IEnumerable<string> GetBootstrapPlugins();

        IEnumerable<string> GetPlugins();

        IEnumerable<string> GetLicensedPlugins(LicenseType licenseType);

        IEnumerable<string> GetBlockedPlugins();
    }

    public sealed class PluginSourcesManager : IPluginSourcesManager
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(IPluginSourcesManager));

        private static readonly string _ConfigPath = ApplicationData.GetConfigPathName("Plugins");

        /// <summary>
        /// A missing file throws before any config is touched; otherwise each new instance reloads
        /// the shared values.
        /// </summary>
        public PluginSourcesManager()
        {
            if (!File.Exists(_ConfigPath))
            {
                throw new ConfigurationException("Plugin config file not exist");
            }
            ReloadConfig();
        }
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public IEnumerable<string> GetBootstrapPlugins()
        {
            throw new NotImplementedException("Not be implemented in DO v1.0");
        }

        public IEnumerable<string> GetPlugins()
        {
            // The null checks let the concatenation below run even when a list value is null.
            string[] licensed = (string[])Plugins.Licensed ?? new string[] { };
            string[] unlicensed = (string[])Plugins.Unlicensed ?? new string[] { };
            string[] blocked = (string[])Plugins.Blocked ?? new string[] { };
            // Except uses set semantics, so duplicates also collapse: unlicensed {A,B}, licensed
            // {B,C}, blocked {C} gives {A,B}.
            IEnumerable<string> plugins = unlicensed.Concat(licensed).Except(blocked);

            string voiceAutomaticAppConfigPolicy = _GetConfigPolicy(ConfigPolicy.Voice);
            string voiceManualAppConfigPolicy = _GetConfigPolicy(ConfigPolicy.VoiceFast);

            // per policy config, build a list of plugins which should not be available
            List<string> unavailablePlugins = new List<string>();
            // The automatic policy wins; the manual one is checked only when the automatic value
            // is not "true" (any letter case).
            if ("true".Equals(voiceAutomaticAppConfigPolicy, StringComparison.OrdinalIgnoreCase))
            {
                unavailablePlugins.Add("IProximitySensor");
                unavailablePlugins.Add("IAudio");
                unavailablePlugins.Add("IAnalytics");
            }
            else if ("true".Equals(voiceManualAppConfigPolicy, StringComparison.OrdinalIgnoreCase))
            {
                unavailablePlugins.Add("IProximitySensor");
            }
            if (unavailablePlugins.Count > 0)
            {
                _Logger.Info($"GetPlugins: {String.Join(", ", unavailablePlugins.ToArray())} plugin(s) was/were not loaded per policy");
            }
            // Both Except calls are lazy, so the config arrays are enumerated only when the caller
            // enumerates the result.
            return plugins.Except(unavailablePlugins);
        }

        /// <summary>
        /// Wraps the policy lookup in a static delegate that GetPlugins calls once for each voice
        /// policy.
        /// </summary>
        private static readonly Func<ConfigPolicy, string> _GetConfigPolicy = delegate (ConfigPolicy configPolicy) { return ConfigurationManager.GetConfigPolicy(configPolicy, ""); };

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public IEnumerable<string> GetLicensedPlugins(LicenseType licenseType)
        {
            throw new NotImplementedException("Not be implemented in DO v1.0");
        }

        public IEnumerable<string> GetBlockedPlugins()
        {
            return (string[])Plugins.Blocked ?? new string[] { };
        }

        private static void ReloadConfig()
        {
            // Resetting before the import means a reload starts from reset values rather than
            // layering onto the previous import.
            ConfigManager.ResetAll(typeof(Plugins), true);
            // The using block closes the file once the importer has read it.
            using (Stream stream = File.OpenRead(_ConfigPath))
            {
                ConfigManager.Import(typeof(Plugins), new XmlImporter(stream, false), true);
            }
        }
    }
}
