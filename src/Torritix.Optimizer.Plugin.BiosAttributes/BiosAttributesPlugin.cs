using System.Diagnostics.CodeAnalysis;
using Agent = Torritix.Client.Framework.Agent;
using DCF = Torritix.Enterprise.Client.Framework;
using RalveZa.Contract;
using RalveZa.Contract.BiosAttributes;
using RalveZa.Contract.Common;

namespace RalveZa.Plugin.BiosAttributes
{
#pragma warning disable CA1707
    /// <summary>
    /// BIOS attributes plugin. A plugin MUST be decorated with a <see cref="DCF.PluginInfo"/> attribute.
    /// It also MUST inherit from <see cref="DCF.Plugin{T}" /> where <see cref="IContract"/> defines its contract communication interface.
    /// </summary>
    [DCF.PluginInfo(Name = nameof(BiosAttributes), Version = "1.0", Id = "6579F4B4-C8A9-4C37-B09C-E3A0EBAA263F",
        Description = "Bios Attributes Plugin.")]
    public sealed class BiosAttributes : DCF.Plugin<BiosAttributes>, IBiosAttributes
    {
        /// <summary>
        /// Plugin constructor. Required/mandatory. Called by Torritix.Client.Framework.Agent.
        /// </summary>
        /// <param name="agent">IAgent instance.</param>
        [ExcludeFromCodeCoverage]
        public BiosAttributes(Agent.IAgent agent)
            : base(agent)
        {
        }

        /// <summary>
        /// Create instance of <see cref="ProxySettingsHandler"/> which enables the Settings Service interface to communicate with this plugin.
        /// </summary>
        /// <returns><see cref="ProxySettingsHandler"/> instance or null.</returns>
        [ExcludeFromCodeCoverage]
        protected override DCF.Settings.SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new DCF.Settings.SettingsRequestHandler[] { new DCF.Settings.ProxySettingsHandler(ProxySettings.ProxySettingsItems) };
        }

#pragma warning disable CA1031
        /// <summary>
        /// Plugin Start.
        /// </summary>
        protected override void OnStart()
        {
            if (ProxySettings.ProxySettingsItems.Length == 0)
            {
                PluginStateInfo = PluginStateInfo.HardDependencyFailure(DependencyFailCode.BiosAttributesNotSupported);
            }
        }
#pragma warning restore CA1031
#pragma warning restore CA1707
    }
}
