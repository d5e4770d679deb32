namespace RalveZa.Plugin.Battery.BiosInterface
{
    /// <summary>
    /// DA command classes of the BIOS DA command interface (DACI)
    /// </summary>
    public enum DACmdClassType : ushort
    {
        /// <summary>
        /// Battery information and configuration
        /// </summary>
        BatteryInformationClass = DACmds.ClassBattery,
    }
}
