/*
 * Looks up the localized settings item for a given settings name.
 */
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    public interface ISettingsLocalization
    {
        LocalizedSettingsItem Get(SettingsName name);
    }
}
