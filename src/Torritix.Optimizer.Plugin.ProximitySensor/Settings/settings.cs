/*
 * Defines two plugin settings, an on/off switch and a snooze timer, each registered through the
 * base Get helper with a default, display metadata listing the offered choices, and a value
 * validator delegating to SettingsHandler. Both properties are expression-bodied, so Get runs
 * again on every read rather than once.
 */
using Torritix.Obviria;
using Torritix.Obviria.Configuration;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.ServiceProcess;
using Torritix.Enterprise.Client.Framework.Settings;
using RalveZa.Contract.Settings;

namespace RalveZa.Plugin.ProximitySensor.Settings
{
    [ExcludeFromCodeCoverage]
    internal sealed class Settings : Config<Settings>
    {
        /// <summary>
        /// Defaults to true; the new value is cast from ConfigValue&lt;bool&gt; before validation,
        /// metadata has no validator, and nameof keeps the key equal to the property name.
        /// </summary>
        public static ConfigItem<bool> State =>
            Get<bool>(true, (ConfigMetadata)new Torritix.Enterprise.Client.Framework.Settings.SettingsMetadata("Enable / Disable the ProximitySensor plugin", new string[] { "True", "False" }, false, false, false),
                new ConfigValidator<ConfigValue<bool>>(typeof(SuccessChangeResult), (Func<ConfigValue<bool>, object>)(value => SettingsHandler.ValidateStateValue((bool)value))),
                (ConfigValidator<ConfigMetadata>)null, nameof(State));

        /// <summary>
        /// Defaults to 0, which is also the first listed choice; the offered values exist only as
        /// metadata strings, so range checking depends on ValidateSnoozeValue.
        /// </summary>
        public static ConfigItem<int> SnoozeTimer =>
                Get<int>(0, (ConfigMetadata)new Torritix.Enterprise.Client.Framework.Settings.SettingsMetadata("Snooze the ProximitySensor plugin features", new string[] { "0", "30", "60", "90", "120" }, false, false, false),
                    new ConfigValidator<ConfigValue<int>>(typeof(SuccessChangeResult), (Func<ConfigValue<int>, object>)(value => SettingsHandler.ValidateSnoozeValue((int)value))),
                    (ConfigValidator<ConfigMetadata>)null, nameof(SnoozeTimer));
    }
}
