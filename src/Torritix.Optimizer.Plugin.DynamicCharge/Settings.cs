/*
 * Declares the feature's one persisted switch, State, a boolean that defaults to true and whose
 * metadata lists True and False as its values.
 */
using Torritix.Obviria.Configuration;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract.Settings;

namespace RalveZa.Plugin.DynamicCharge
{
    public sealed class Settings : Config<Settings>
    {
        public static ConfigItem<bool> State
        {
            get
            {
                return Get(true,
                            new SettingsMetadata("State of DynamicCharge", new[] { "True", "False" }),
                            name: "State");
            }
        }
    }
}
