namespace Torritix.Client.Framework.Agent
{
    public interface IReceivesAgentNotifications
    {
        void OnAgentNotify(AgentNotification code);
    }
}
