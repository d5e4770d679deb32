using System;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// The settings of every loaded plugin, addressed as "IContract.Name".
    /// </summary>
    public interface IAggregatedSettings : ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>
    {
    }
}
