namespace RalveZa.Plugin.Battery
{
    /// <summary>
    /// Provides system information for the current machine.
    /// </summary>
    public interface ISystemInfo
    {
        /// <summary>
        /// Determines if the system can contain batteries.
        /// </summary>
        /// <returns>True if the system can contain batteries.</returns>
        bool CanContainBattery();
    }
}
