/*
 * Exposes the plugin's single State config item, defaulting to true, whose metadata lists True and
 * False; PersonaSettings checks that metadata's lock flag before sending toasts.
 */
using Torritix.Obviria.Configuration;
using Torritix.Enterprise.Client.Framework.Settings;

namespace RalveZa.Plugin.BatteryExtender
{
    public sealed class Settings : Config<Settings>
    {
        public static ConfigItem<bool> State
        {
            get
            {
                return Get(true, new SettingsMetadata(@"State of BatteryExtender", new[] { @"True", @"False" }), null, null, "State");
            }
        }
    }
}
