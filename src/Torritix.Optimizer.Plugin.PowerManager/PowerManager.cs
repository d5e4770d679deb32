using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract.PowerManager;
using System;

namespace RalveZa.Plugin.PowerManager
{
    /// <summary>
    /// PowerManager plugin: battery saver, EPP overlay, video and Intel graphics power values, power plan, Bluetooth,
    /// location and the BIOS thermal table, as settings.
    /// </summary>
    [PluginInfo(Name = nameof(PowerManager), Version = "1.0", Id = "CF3549AC-44AB-4685-9A0B-67C81B427EC2",
        Description = "PowerManager plugin.")]
    public sealed class PowerManager : Plugin<PowerManager>, IPowerManager
    {
        public PowerManager(IAgent agent)
            : base(agent)
        {
        }

        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[] { new ProxySettingsHandler(ProxySettings.ItemArray) };
        }

        public Guid GetPowerPlanGuidByName(string powerPlanName)
        {
            return PowerPlan.GetPowerPlanGuidByName(powerPlanName);
        }
    }
}
