using System;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// The settings a plugin serves, addressed without the contract name.
    /// </summary>
    public interface IPluginSettings : ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>
    {
    }
}
