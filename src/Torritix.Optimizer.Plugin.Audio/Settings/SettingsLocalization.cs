using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract.Settings;

namespace RalveZa.Plugin.Audio.Settings
{
    /// <summary>
    ///  The localization of settings for this plugin.
    /// </summary>
    internal sealed class SettingsLocalization : ISettingsLocalization
    {
        /// <summary>
        /// Returns null for every name, known or not, so no setting here gets a localized item.
        /// </summary>
        public LocalizedSettingsItem Get(SettingsName name)
        {
            return null;
        }
    }
}
