/*
 * Groups one settings property's localization: its name plus an array of entries, each pairing a
 * culture name with that culture's localized item.
 */
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal sealed class LocalizedSettingsProperty
    {
        public SettingsName Name { get; private set; }
        public LocalizedSettingsCulture[] CultureArray { get; private set; }
        public LocalizedSettingsProperty(SettingsName name, LocalizedSettingsCulture[] cultureArray)
        {
            Name = name;
            CultureArray = cultureArray;
        }
    }
}
