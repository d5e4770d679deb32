namespace RalveZa.Plugin.AppPerformance.KnobSettings
{
    /// <summary>
    /// Knob status
    /// </summary>
    public enum KnobStatus
    {
        /// <summary>
        /// Successfully tuned the profiling
        /// </summary>
        Success = 0, // success
        /// <summary>
        /// Tuning for the profile failed
        /// </summary>
        Failed = 1, // fail
        /// <summary>
        /// Tuning for the profile failed.
        /// DCA agent must reboot machine
        /// </summary>
        Reboot = 2  // reboot
    }
}
