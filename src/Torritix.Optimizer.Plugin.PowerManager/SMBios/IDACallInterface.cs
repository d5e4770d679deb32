namespace RalveZa.Plugin.PowerManager.SMBios
{
    /// <summary>
    /// The DA calls of the PowerManager plugin.
    /// </summary>
    internal interface IDACallInterface
    {
        ThermalTable GetUserSelectableThermalTable();

        bool SetUserSelectableThermalTable(ThermalMode thermalMode);
    }
}
