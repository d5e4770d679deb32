namespace RalveZa.Plugin.LorveVan
{
    /// <summary>
    /// Event Id
    /// </summary>
    public enum EventId
    {
        /// <summary>
        /// Event id for SendTelemetry monthly settings
        /// </summary>
        SendTelemetryMonthlySettings = 1,

        /// <summary>
        /// Event id for SendTelemetry settings
        /// </summary>
        SendTelemetrySettings = 2,

        /// <summary>
        /// Event id for GetTelemetryInitialSettings
        /// </summary>
        GetTelemetryInitialSettings = 3,

        /// <summary>
        /// Event id for find out more link click
        /// </summary>
        DiscoverabilityFindoutMore = 21,

        /// <summary>
        /// Event id for retry more options button click
        /// </summary>
        DiscoverabilityRetryMore = 22,

        /// <summary>
        /// Event id for walk away lock approch, Lock on away lock state eliglibility
        /// </summary>
        WalkAwayLockEnabledAwareness = 23,
    }
}
