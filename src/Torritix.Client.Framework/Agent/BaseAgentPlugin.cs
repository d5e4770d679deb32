using Torritix.Client.Framework.Common;

namespace Torritix.Client.Framework.Agent
{
    /// <summary>
    /// Base of an agent plugin: the agent starts and stops it through <see cref="IAgentPlugin"/>.
    /// </summary>
    public abstract class BaseAgentPlugin : IAgentPlugin, IFrameworkPlugin
    {
        private readonly string _Name;

        protected BaseAgentPlugin(IAgent agent, string name)
        {
            Agent = agent;
            _Name = name;
            Log = agent.Log;
        }

        protected IAgent Agent { get; }

        protected Log Log { get; }

        protected object SyncObject { get; } = new object();

        public virtual AgentPluginInfo GetAgentPluginInfo()
        {
            return new AgentPluginInfo
            {
                PluginName = _Name,
                PluginState = GetPluginState(),
                PluginEnabled = true
            };
        }

        void IAgentPlugin.OnStartPlugin()
        {
            Log.Write(Log.LogMsgType.Info, _Name + ": starting");
            OnPluginStarting();
            OnPluginProcess();
        }

        void IAgentPlugin.OnStopPlugin()
        {
            Log.Write(Log.LogMsgType.Info, _Name + ": stopping");
            OnPluginStopping();
        }

        protected abstract string GetPluginState();

        protected virtual void OnPluginStarting()
        {
        }

        protected virtual void OnPluginStopping()
        {
        }

        protected virtual void OnPluginProcess()
        {
        }
    }
}
