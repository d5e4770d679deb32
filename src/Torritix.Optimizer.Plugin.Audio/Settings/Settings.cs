using Torritix.Obviria.Configuration;
using Torritix.Enterprise.Client.Framework.Extension;
using Torritix.Enterprise.Client.Framework.Settings;

namespace RalveZa.Plugin.Audio.Settings
{
    internal sealed class Settings : Config<Settings>
    {
        /// <summary>
        /// The configuration option associated with the global on/off state.
        /// </summary>
        public static ConfigItem<bool> State
        {
            get
            {
                // Each read of State calls Get again, since the getter keeps no field; the
                // metadata lists "True" and "False" as the values offered.
                return Get(true, new SettingsMetadata("MaxxAudio Global Power", new[] { "True", "False" }));
            }
        }

        /// <summary>
        /// The configuration option associated with the driver installed status.
        /// </summary>
        public static ConfigItem<bool> DriverInstalledStatus => Get(true, new SettingsMetadata("Driver Installed State", new[] { "True", "False" }, isReadOnly: true));
    }
}
