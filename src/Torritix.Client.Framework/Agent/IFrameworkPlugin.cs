namespace Torritix.Client.Framework.Agent
{
    /// <summary>
    /// Marks a plugin that the agent finds by type.
    /// </summary>
    public interface IFrameworkPlugin
    {
    }
}
