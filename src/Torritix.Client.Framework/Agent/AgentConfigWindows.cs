using System;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.LogFile;

namespace Torritix.Client.Framework.Agent
{
    /// <summary>
    /// Settings of an agent that runs as a Windows service.
    /// </summary>
    public class AgentConfigWindows
    {
        public string ProductName { get; set; }

        public string ProductVersion { get; set; }

        public string LogRootFolder { get; set; }

        public RolloverScheme LogFileScheme { get; set; }

        public Guid UserProcessMutexGuid { get; set; }

        public FailureAction FailureRecoveryAction { get; set; }

        public string ServiceName { get; set; }

        public bool StopAgentOnShutdown { get; set; }

        public string[] PluginWildcards { get; set; }
    }
}
