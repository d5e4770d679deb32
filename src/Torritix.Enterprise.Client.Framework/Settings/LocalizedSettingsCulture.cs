/*
 * Pairs a culture name with the localized item that holds that culture's name, description and
 * value map.
 */
namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal sealed class LocalizedSettingsCulture
    {
        public string Name { get; private set; }
        public LocalizedSettingsItem Item { get; private set; }
        public LocalizedSettingsCulture(string name, LocalizedSettingsItem item)
        {
            Name = name;
            Item = item;
        }
    }
}
