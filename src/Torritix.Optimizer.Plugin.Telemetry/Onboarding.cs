namespace RalveZa.Plugin.Telemetry
{
    /// <summary>
    /// Defines the structure for Platinum onboarding.
    /// </summary>
    internal class Onboarding
    {
        /// <summary>
        /// Gets or sets the API key.
        /// </summary>
        public string ApiKey { get; set; }

        /// <summary>
        /// Gets or sets the API secret.
        /// </summary>
        public string ApiSecret { get; set; }

        /// <summary>
        /// Gets or sets the endpoint URL.
        /// </summary>
        public string EndpointUrl { get; set; }
    }
}
