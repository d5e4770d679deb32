using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.PluginSource;

namespace Torritix.Client.Framework.Agent
{
    /// <summary>
    /// The agent as a Windows service: on start it loads the plugin assemblies of its own folder that match
    /// <see cref="AgentConfigWindows.PluginWildcards"/>, creates each plugin with its (IAgent) constructor and starts it.
    /// </summary>
    public class AgentService : ServiceBase, IAgent
    {
        private readonly AgentConfigWindows _Config;

        private readonly List<IAgentPlugin> _Plugins = new List<IAgentPlugin>();

        private readonly List<IAgentPlugin> _StartedPlugins = new List<IAgentPlugin>();

        private readonly ConcurrentDictionary<string, object> _DynamicValues = new ConcurrentDictionary<string, object>();

        public AgentService(AgentConfigWindows config)
        {
            _Config = config;
            ServiceName = config.ServiceName;
            CanShutdown = config.StopAgentOnShutdown;
            var logFolder = string.IsNullOrEmpty(config.LogRootFolder)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", config.ProductName, "Logs")
                : config.LogRootFolder;
            Log = new Log(logFolder, config.ServiceName, config.LogFileScheme);
        }

        public Log Log { get; }

        public RebootSettings RebootSettings { get; set; } = new RebootSettings();

        protected override void OnStart(string[] args)
        {
            Log.Write(Log.LogMsgType.Info, $"{_Config.ProductName} {_Config.ProductVersion} starting as {ServiceName}");
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var sources = new PluginSourcesBuilder<IAgentPlugin>(Log).AddDirectory(folder, _Config.PluginWildcards, null).Build();
            foreach (var plugin in LoadPlugins<IAgentPlugin>(sources))
            {
                StartPlugin(plugin);
            }
        }

        protected override void OnStop()
        {
            StopPlugins();
        }

        protected override void OnShutdown()
        {
            foreach (var plugin in _Plugins.OfType<IReceivesAgentNotifications>())
            {
                plugin.OnAgentNotify(AgentNotification.Shutdown);
            }
            StopPlugins();
        }

        public IList<T> LoadPlugins<T>(IEnumerable<Type> sources)
        {
            var plugins = new List<T>();
            foreach (var type in sources)
            {
                var plugin = (T)Activator.CreateInstance(type, (IAgent)this);
                lock (_Plugins)
                {
                    _Plugins.Add((IAgentPlugin)plugin);
                }
                Log.Write(Log.LogMsgType.Info, "Loaded plugin " + type.FullName);
                plugins.Add(plugin);
            }
            return plugins;
        }

        public void StartPlugin(IAgentPlugin plugin)
        {
            plugin.OnStartPlugin();
            lock (_Plugins)
            {
                _StartedPlugins.Add(plugin);
            }
        }

        public IFrameworkPlugin FindPluginByType(Type type)
        {
            return FindPluginsByType(type).FirstOrDefault();
        }

        public IEnumerable<IFrameworkPlugin> FindPluginsByType(Type type)
        {
            lock (_Plugins)
            {
                return _Plugins.OfType<IFrameworkPlugin>().Where(type.IsInstanceOfType).ToList();
            }
        }

        public void DynamicValueSet(string name, object value)
        {
            _DynamicValues[name] = value;
        }

        public object DynamicValueGet(string name)
        {
            _DynamicValues.TryGetValue(name, out object value);
            return value;
        }

        /// <summary>
        /// Asks Windows to restart after <see cref="RebootSettings"/>.NumSecondsBeforeShutdown, showing the message.
        /// </summary>
        public void RequestSystemRestart(string message)
        {
            Log.Write(Log.LogMsgType.Info, "System restart requested: " + message);
            var shutdown = Path.Combine(Environment.SystemDirectory, "shutdown.exe");
            using (var process = Process.Start(new ProcessStartInfo(shutdown, $"/r /t {RebootSettings.NumSecondsBeforeShutdown} /c \"{message}\"") { UseShellExecute = false }))
            {
                process.WaitForExit();
            }
        }

        private void StopPlugins()
        {
            List<IAgentPlugin> started;
            lock (_Plugins)
            {
                started = _StartedPlugins.ToList();
                _StartedPlugins.Clear();
            }
            foreach (var plugin in started)
            {
                plugin.OnStopPlugin();
            }
            Log.Write(Log.LogMsgType.Info, ServiceName + " stopped");
        }
    }
}
