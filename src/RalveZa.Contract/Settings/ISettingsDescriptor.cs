using System.Collections.Generic;

namespace RalveZa.Contract.Settings
{
    /// <summary>
    ///     Reads and writes the settings of a contract; <typeparamref name="TFilter" /> selects items by their metadata.
    /// </summary>
    public interface ISettingsDescriptor<TItem, TFilter>
    {
        Result SetValue(SettingsName name, object value);

        Result SetMetadata(SettingsName name, SettingsBaseItemMetadata metadata);

        object GetValue(SettingsName name);

        TItem GetItem(SettingsName name);

        IReadOnlyList<TItem> GetItemList();

        IReadOnlyList<TItem> GetItemList(string pattern);

        IReadOnlyList<TItem> GetItemList(string pattern, TFilter metadataFilter);
    }
}
