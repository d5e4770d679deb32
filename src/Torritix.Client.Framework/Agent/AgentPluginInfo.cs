using System;

namespace Torritix.Client.Framework.Agent
{
    public class AgentPluginInfo
    {
        public string PluginName { get; set; }

        public Guid PluginGuid { get; set; }

        public string PluginVersion { get; set; }

        public string PluginApiVersion { get; set; }

        public string PluginDescription { get; set; }

        public string PluginState { get; set; }

        public bool PluginEnabled { get; set; }
    }
}
