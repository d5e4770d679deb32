using Torritix.Obviria.Configuration;

namespace RalveZa.Plugin.Telemetry
{
    /// <summary>
    /// Gets or sets persistent data stored in <see cref="App.config"/>.
    /// </summary>
    internal sealed class PersistentSetting : Config<PersistentSetting>
    {
        /// <summary>
        /// Gets or sets a value indicating whether the the one time ping was sent successfully.
        /// </summary>
        public static ConfigValue<bool> IsOneTimePingSent
        {
            // Defaults to false, so the one-time ping counts as unsent until Set records true.
            get => Get(false);
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the instance heartbeat has been scheduled.
        /// </summary>
        public static ConfigValue<bool> IsHeartbeatScheduled
        {
            // Defaults to false: the heartbeat counts as unscheduled until Set records true.
            get => Get(false);
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets the value of UI consent for telemetry.
        /// </summary>
        public static ConfigValue<string> TelemetryConsent
        {
            // "NotFound" is the default passed to Get, distinct from any consent value the UI
            // stores.
            get => Get("NotFound");
            set => Set(value);
        }
    }
}
