namespace RalveZa.Plugin.Battery.BiosInterface
{
    /// <summary>
    /// Return codes (cbRes1) of a DA command
    /// </summary>
    public enum DACmdReturnCode
    {
        /// <summary>
        /// The command succeeded
        /// </summary>
        ReturnSuccess = DACmdStatus.Success,
    }
}
