namespace RalveZa.Plugin.PowerManager.SMBios
{
    /// <summary>
    /// Argument 1 of the thermal table DA command.
    /// </summary>
    public enum ThermalTableCommandType : uint
    {
        Get = 0,
        Set = 1
    }
}
