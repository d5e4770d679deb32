namespace Torritix.Client.Framework.Agent
{
    public interface IAgentPlugin
    {
        AgentPluginInfo GetAgentPluginInfo();

        void OnStartPlugin();

        void OnStopPlugin();
    }
}
