using Torritix.Obviria.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract;
using RalveZa.Contract.Common;
using RalveZa.Contract.DiscreteGraphics;
using System.Diagnostics.CodeAnalysis;

namespace RalveZa.Plugin.DiscreteGraphicsPlugin
{
    /// <summary>
    /// Discrete graphics plugin class to forward calls to the discrete graphic manager
    /// </summary>
    [PluginInfo(
       Name = "DiscreteGraphics",
       Version = "1.0",
       Id = "603ADCD4-0AE8-44C7-A08F-51AD722F65D8",
       Description = "Discrete Graphics Plugin.")]
    [ExcludeFromCodeCoverage]
    public sealed class DiscreteGraphics : Plugin<DiscreteGraphics>, IDiscreteGraphics
    {
        /// <summary>
        /// Discrete graphics manager
        /// </summary>
        private readonly DiscreteGraphicManager _DiscreteGraphicManager = new DiscreteGraphicManager();

        /// <summary>
        /// logger
        /// </summary>
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(DiscreteGraphics));

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscreteGraphics"/> class.
        /// </summary>
        /// <param name="agent">Plugin agent object</param>
        public DiscreteGraphics(IAgent agent)
            : base(agent)
        {
            InitializeDiscreteGraphicManager();
        }

        /// <summary>
        /// Create setting handler
        /// </summary>
        /// <returns>
        /// Proxy setting handler
        /// </returns>
        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[] { new ProxySettingsHandler(ProxySettings.Create(_DiscreteGraphicManager)) };
        }

        /// <summary>
        /// When PluginActivate is invoked, InitializeDiscreteGraphicManager is called.
        /// </summary>
        protected override void OnActivate()
        {
            InitializeDiscreteGraphicManager();
        }

        /// <summary>
        /// Initialize discrete graphic card
        /// </summary>
        private void InitializeDiscreteGraphicManager()
        {
            if (!_DiscreteGraphicManager.Initialize())
            {
                _Logger.Info("DiscreteGraphics: No valid graphic card was found.");
                PluginStateInfo = PluginStateInfo.HardDependencyFailure(DependencyFailCode.DiscreteGraphicsNotSupported);
            }
        }

        /// <summary>
        /// Trigger when the plugin service is stopping
        /// </summary>
        protected override void OnDeactivate()
        {
            if (!_DiscreteGraphicManager.UnInitialize())
            {
                _Logger.Error("OnDeactivate: DiscreteGraphicManager unInitialize failed.");
            }
        }
    }
}
