/*
 * Plugin settings that also describe their items and raise events before and after value and
 * metadata changes, so other code can wire itself to them.
 */
using RalveZa.Contract.Settings;
using System;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    public interface IPluginSettingsWirable : IPluginSettings, ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>
    {
        event ValueChangingEventHandler ValueChanging;

        event ValueChangedEventHandler ValueChanged;

        event MetadataChangingEventHandler MetadataChanging;

        event MetadataChangedEventHandler MetadataChanged;
    }
}
