/*
 * Answers three questions for a parsed BIOS message: whether it is shown, whether it is broadcast,
 * and which replacement text applies. The answers come from rules loaded once from BiosAlert.xml
 * under the plugin install folder. The file is read in a static initializer shared by every
 * instance. A missing or unreadable file leaves the config null, which makes every alert enabled
 * and broadcast. Each lookup tries the rule for the message's friendly name first, then the rule
 * for its category, and otherwise answers false.
 */
using System;
using System.Globalization;
using System.IO;
using Torritix.Obviria.Logger;
using LorveVan;
using Torritix.Enterprise.Client.Framework.Plugin.BiosAlert.Message;
using Microsoft.Win32;

namespace Torritix.Enterprise.Client.Framework.Plugin.BiosAlert
{
    /// <summary>
    /// Bios alert configuration
    /// </summary>
    class AlertConfiguration : IAlertConfiguration
    {
        private readonly object _lock = new object();

        private static readonly ILog Logger = LogManager.GetLogger(typeof(AlertConfiguration));

        private static readonly string _configPath =
        Path.Combine(ApplicationData.InstallFolder, "Plugins", "BiosAlert", "BiosAlert.xml");

        /// <summary>
        /// Loaded once, when the type is first used; null stands for "no usable file" and each
        /// lookup treats it as allowing everything.
        /// </summary>
        private static AlertConfig _config = LoadConfig();

        /// <summary>
        /// Returns null both when ReadFromFile reports no file and when reading throws. The two
        /// cases are only told apart in the log.
        /// </summary>
        private static AlertConfig LoadConfig()
        {
            try
            {
                AlertConfig config = null;
                if (ConfigurationFile.ReadFromFile(out config, _configPath))
                {
                    return config;
                }
                else
                {
                    Logger.Info("There is no default biosalert config file");
                    return null;
                }
            }
            catch (Exception e)
            {
                Logger.Error("Failed to read the biosalert config file. path=" + _configPath, e);
                return null;
            }
        }

        public bool IsAlertEnabled(MessageBase alert)
        {
            lock (_lock)
            {
                if (_config == null)
                {
                    // config file not found, enable all alert
                    return true;
                }

                // A message rule wins over its category rule. For example, a disabled
                // NotebookBattery category with an enabled entry for this friendly name gives
                // true.
                if (_config.MessageDictionary.TryGetValue(alert.FriendlyName, out var message))
                {
                    return message.Enable;
                }

                // The key is the enum name from ToString, and the default dictionary comparer is
                // case-sensitive, so the XML Category text must match that name exactly.
                if (_config.CategoryDictionary.TryGetValue(alert.Category.ToString(), out var category))
                {
                    return category.Enable;
                }

                // Once a config exists, an alert listed under neither its name nor its category is
                // suppressed, unlike the null-config case.
                return false;
            }
        }

        public bool ShouldBroadcastAlert(MessageBase alert)
        {
            lock (_lock)
            {
                if (_config == null)
                {
                    // config file not found, broadcast all alert
                    return true;
                }

                if (_config.MessageDictionary.TryGetValue(alert.FriendlyName, out var message))
                {
                    return message.Broadcast;
                }

                if (_config.CategoryDictionary.TryGetValue(alert.Category.ToString(), out var category))
                {
                    return category.Broadcast;
                }

                return false;
            }
        }

        /// <summary>
        /// The culture argument is not read, so the override is the same for every language.
        /// Returns empty when there is no config or no message rule; a null OverrideTitle is
        /// returned as is, and the caller falls back to the built-in text in both cases.
        /// </summary>
        public string GetStringOverride(MessageBase alert, CultureInfo culture = null)
        {
            lock (_lock)
            {
                if (_config != null && _config.MessageDictionary.TryGetValue(alert.FriendlyName, out var message))
                {
                    return message.OverrideTitle;
                }

                return string.Empty;
            }
        }
    }
}
