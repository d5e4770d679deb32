/*
 * Settings aggregation for one contract name: it exposes an item builder and lets request handlers
 * be added or removed.
 */
namespace Torritix.Enterprise.Client.Framework.Settings
{
    public interface IPluginSettingsAggregator
    {
        string ContractName { get; }

        SettingsItemBuilder SettingsItemBuilder { get; }

        void AddHandler(SettingsRequestHandler handler);

        bool RemoveHandler(SettingsRequestHandler handler);
    }
}
