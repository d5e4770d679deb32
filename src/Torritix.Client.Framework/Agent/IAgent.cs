using System;
using System.Collections.Generic;
using Torritix.Client.Framework.Common;

namespace Torritix.Client.Framework.Agent
{
    /// <summary>
    /// The host of the agent plugins, handed to each plugin's constructor.
    /// </summary>
    public interface IAgent
    {
        string ServiceName { get; }

        Log Log { get; }

        RebootSettings RebootSettings { get; set; }

        IList<T> LoadPlugins<T>(IEnumerable<Type> sources);

        void StartPlugin(IAgentPlugin plugin);

        IFrameworkPlugin FindPluginByType(Type type);

        IEnumerable<IFrameworkPlugin> FindPluginsByType(Type type);

        void DynamicValueSet(string name, object value);

        object DynamicValueGet(string name);

        void RequestSystemRestart(string message);
    }
}
