namespace RalveZa.Plugin.PowerManager.SMBios
{
    /// <summary>
    /// Fan failure mode reported by the BIOS with the thermal table.
    /// </summary>
    public enum FanFailureMode
    {
        Normal = 0,
        FanFailure = 1
    }
}
