using Serialize.Linq.Nodes;

namespace RalveZa.Contract.Settings
{
    public interface ISettings : IContract, ISettingsDescriptor<SettingsItem, ExpressionNode>
    {
    }
}
