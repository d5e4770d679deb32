/*
 * Client proxy for ISettings: it reads, writes and lists settings items by forwarding each call to
 * the command router under "ISettings". Writes return Result. Reads return the raw value as
 * object, a single SettingsItem, or a read-only list whose contents can be narrowed by a name
 * pattern and a metadata filter.
 */
using System.Collections.Generic;
using RalveZa.Contract.Common;
using RalveZa.Contract.Settings;
using RalveZa.Contract.Toast;
using Serialize.Linq.Nodes;

namespace RalveZa.Contract.ClientProxy
{
    internal sealed class SettingsProxy : Proxy<ISettings>, ISettings
    {
        public SettingsProxy(ClientInfo clientInfo, ICommandRouter commandRouter) : base(clientInfo, commandRouter) { }
        public Result SetValue(SettingsName name, object value)
        {
            // value is sent as object without conversion, so its runtime type reaches the router
            // unchanged, and a null value still takes the second slot.
            return Execute<Result>(nameof(SetValue), name, value);
        }

        public Result SetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
        {
            return Execute<Result>(nameof(SetMetadata), name, metadata);
        }

        public object GetValue(SettingsName name)
        {
            // The cast to object cannot fail, so any reply, including null, is passed back as is.
            return Execute<object>(nameof(GetValue), name);
        }

        public SettingsItem GetItem(SettingsName name)
        {
            return Execute<SettingsItem>(nameof(GetItem), name);
        }

        public IReadOnlyList<SettingsItem> GetItemList()
        {
            return Execute<IReadOnlyList<SettingsItem>>(nameof(GetItemList));
        }

        public IReadOnlyList<SettingsItem> GetItemList(string pattern)
        {
            return Execute<IReadOnlyList<SettingsItem>>(nameof(GetItemList), pattern);
        }

        public IReadOnlyList<SettingsItem> GetItemList(string pattern, ExpressionNode metadataFilter)
        {
            // All three GetItemList overloads send the same method name and differ only in
            // argument count (0, 1 or 2). The filter travels as a Serialize.Linq ExpressionNode, a
            // data form of an expression tree.
            return Execute<IReadOnlyList<SettingsItem>>(nameof(GetItemList), pattern, metadataFilter);
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
            Execute(nameof(OnUserAction), actionInfo);
        }

        public PluginStateInfo GetPluginState()
        {
            return Execute<PluginStateInfo>(nameof(GetPluginState));
        }
    }
}
