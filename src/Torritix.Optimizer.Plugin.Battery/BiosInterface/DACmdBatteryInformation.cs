namespace RalveZa.Plugin.Battery.BiosInterface
{
    /// <summary>
    /// DA command selects of the battery information class
    /// </summary>
    public enum DACmdBatteryInformation : ushort
    {
        /// <summary>
        /// Gets the charging mode, the start/stop charge limits and the capabilities of a battery
        /// </summary>
        SelectGetBatteryInformation = DACmds.SelectGetBatteryInfo,

        /// <summary>
        /// Sets the charging mode and the start/stop charge limits of a battery
        /// </summary>
        SelectConfigureAdvancedLifecycleSettings = DACmds.SelectSetBatteryInfo,
    }
}
