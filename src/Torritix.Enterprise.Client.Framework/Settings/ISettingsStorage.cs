/*
 * Storage of persistent settings items. Besides describing them, it creates and updates items, and
 * deletes them or checks their existence by name.
 */
using RalveZa.Contract.Settings;
using System;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal interface ISettingsStorage : ISettingsDescriptor<PersistentSettingsItem, Predicate<SettingsBaseItemMetadata>>
    {
        void Create(PersistentSettingsItem item);

        void Update(PersistentSettingsItem item);

        void Delete(SettingsName name);

        bool Exists(SettingsName name);
    }
}
