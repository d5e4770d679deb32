using Torritix.Obviria.Configuration;

namespace RalveZa.Plugin.Update
{
    /// <summary>
    /// Class declares variables for Management Event.
    /// </summary>
    internal sealed class UpdateConfig : Config<UpdateConfig>
    {
        /// <summary>
        /// Gets or sets method will schedule OS patch(windows update) scan if DOSU scheduled day and time has elapsed.
        /// </summary>
        public static ConfigValue<int> PeriodicScanMinutesInterval
        {
            // The fallback of 43200 minutes works out to 30 days between scans.
            get => Get(43200);
            // The setter is private, so only this class can change the interval.
            private set => Set(value);
        }
    }
}
