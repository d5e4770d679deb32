namespace Torritix.Client.Framework.Agent
{
    /// <summary>
    /// What the agent tells its plugins about the system.
    /// </summary>
    public enum AgentNotification
    {
        Shutdown,
    }
}
