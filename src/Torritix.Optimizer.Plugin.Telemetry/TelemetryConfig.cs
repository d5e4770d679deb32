using Torritix.Obviria.Configuration;

namespace RalveZa.Plugin.Telemetry
{
    /// <summary>
    /// Configured portions of the telemetry plugin: where the Platinum services are and the keys to use them,
    /// from the plugin's AppConfig file (<c>Current\ITelemetry.xml</c>).
    /// </summary>
    internal sealed class TelemetryConfig : Config<TelemetryConfig>
    {
        /// <summary>
        /// Gets the address of the Platinum web service that hands out the event hub endpoint.
        /// </summary>
        public static ConfigValue<string> PlatinumEndpointUrl
        {
            get => Get(string.Empty);
            private set => Set(value);
        }

        /// <summary>
        /// Gets the API key of the application for the Platinum web service.
        /// </summary>
        public static ConfigValue<string> PlatinumApiKey
        {
            get => Get(string.Empty);
            private set => Set(value);
        }

        /// <summary>
        /// Gets the API secret that signs the requests to the Platinum web service.
        /// </summary>
        public static ConfigValue<string> PlatinumApiSecret
        {
            get => Get(string.Empty);
            private set => Set(value);
        }

        /// <summary>
        /// Gets the address of the Platinum log-file service.
        /// </summary>
        public static ConfigValue<string> LogFileEndpointUrl
        {
            get => Get(string.Empty);
            private set => Set(value);
        }

        /// <summary>
        /// Gets the API key of the application for the log-file service.
        /// </summary>
        public static ConfigValue<string> LogFileApiKey
        {
            get => Get(string.Empty);
            private set => Set(value);
        }

        /// <summary>
        /// Gets the API secret that signs the uploads to the log-file service.
        /// </summary>
        public static ConfigValue<string> LogFileApiSecret
        {
            get => Get(string.Empty);
            private set => Set(value);
        }
    }
}
