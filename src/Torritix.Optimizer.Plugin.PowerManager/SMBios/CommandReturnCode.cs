namespace RalveZa.Plugin.PowerManager.SMBios
{
    /// <summary>
    /// Result 1 of a DA command, as the BIOS returns it.
    /// </summary>
    public enum CommandReturnCode
    {
        Success = 0,
        Failure = -1,
        NotSupported = -2,
        Unknown = -3,
        InvalidInterfaceBuffer = -4
    }
}
