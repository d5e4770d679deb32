/*
 * Runs a ClientUpdater as an agent plugin and tracks its lifecycle through a PluginExecutionState
 * that is read and written only under SyncObject. The constructor creates the updater and points
 * the namespace's static Log at this plugin's logger, so Log calls in the helper classes write
 * through it. Starting moves Starting to Running and falls back to Stopped if the base start or
 * the updater start throws. Stopping moves Stopping to Stopped, resetting the updater's install
 * status in between. GetAgentPluginInfo builds its report from the class's Plugin attribute.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Common.Annotations;
using Torritix.Client.Framework.Common.Service.Payload;

namespace Torritix.Client.Framework.UpdateManager.Plugin
{
    [Torritix.Client.Framework.Common.Annotations.Plugin("5ccf8556-c7fa-4b5c-ae0c-b1d7be6e812a", "UpdateManagerPlugin", Category = Common.Category.AppsAutoUpdate)]
    [Publisher(Name = "Torritix Client Framework Team", Support = "PluginSupport", Website = "https://wiki.example/pages/viewpage.action?pageId=198347235")]
    public class UpdateManagerPlugin : BaseAgentPlugin, IUpdateManagerPlugin
    {
        #region Private Data

        /// <summary>
        /// Reported as PluginApiVersion in the plugin info.
        /// </summary>
        private const string _ApiVersion = "1.0";
        /// <summary>
        /// Backing field for PluginState and accessed only through it, so every read and write
        /// happens under SyncObject.
        /// </summary>
        private PluginExecutionState _pluginExecutionState;
        private readonly ClientUpdater _clientUpdater;

        #endregion

        #region Public Methods

        public UpdateManagerPlugin(IAgent agent) : base(agent, "Updater")
        {
            PluginState = PluginExecutionState.Stopped;
            _clientUpdater = new ClientUpdater(agent);
            // Assigns the base plugin's logger to the static Log class used by
            // RetryFileDeleteHelper and RegistryUtility.
            Torritix.Client.Framework.UpdateManager.Plugin.Log.LogInstance = Log;
        }

        public override AgentPluginInfo GetAgentPluginInfo()
        {
            AgentPluginInfo pluginInfo = null;

            // Searches inherited attributes too. If no Plugin attribute is found, the method
            // returns null rather than partial info.
            var pluginMetadata = Attribute.GetCustomAttribute(typeof(UpdateManagerPlugin), typeof(Torritix.Client.Framework.Common.Annotations.PluginAttribute), true) as PluginAttribute;

            if (pluginMetadata != null)
            {
                pluginInfo = new AgentPluginInfo
                {
                    PluginName = pluginMetadata?.Name,
                    PluginGuid = new Guid(pluginMetadata.Id),
                    PluginVersion = pluginMetadata.Version,
                    PluginApiVersion = _ApiVersion,
                    PluginDescription = pluginMetadata.Description,
                    PluginState = GetPluginState(),
                    PluginEnabled = true
                };
            }
            return pluginInfo;
        }

        public PluginExecutionState PluginState
        {
            get
            {
                PluginExecutionState state;

                lock (SyncObject)
                {
                    state = _pluginExecutionState;
                }
                return state;
            }

            set
            {
                lock (SyncObject)
                {
                    _pluginExecutionState = value;
                }
            }
        }

        #endregion

        #region IPlugin Members

        [ExcludeFromCodeCoverage]
        protected override string GetPluginState()
        {
            // PluginState takes the same lock again. Monitor locks are reentrant on one thread, so
            // this nesting does not deadlock.
            lock (SyncObject)
            {
                return PluginState.ToString();
            }
        }

        [ExcludeFromCodeCoverage]
        protected override void OnPluginStarting()
        {
            lock (SyncObject)
            {
                try
                {
                    PluginState = PluginExecutionState.Starting;

                    base.OnPluginStarting();
                    _clientUpdater.StartClientUpdater();


                    PluginState = PluginExecutionState.Running;
                }
                catch (Exception)
                {
                    // The exception is swallowed, so the caller gets no error and sees the failure
                    // only as the Stopped state.
                    PluginState = PluginExecutionState.Stopped;
                }
            }
        }


        [ExcludeFromCodeCoverage]
        protected override void OnPluginStopping()
        {
            lock (SyncObject)
            {
                PluginState = PluginExecutionState.Stopping;
                base.OnPluginStopping();

                // Runs after the base stop and before Stopped is published, so observers never see
                // Stopped while the reset is still pending.
                _clientUpdater.ResetInstallStatus();

                PluginState = PluginExecutionState.Stopped;
            }
        }

        /// <summary>
        /// Does no periodic work; the updater runs on its own once it has been started.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected override void OnPluginProcess()
        {
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Stopped is the first member, so it is also the field's default value before the
        /// constructor sets it.
        /// </summary>
        public enum PluginExecutionState
        {
            Stopped,
            Starting,
            Running,
            Stopping
        }

        #endregion
    }
}
