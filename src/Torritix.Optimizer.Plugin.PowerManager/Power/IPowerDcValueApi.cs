namespace RalveZa.Plugin.PowerManager.Power
{
    /// <summary>
    /// Reads and writes one DC (on battery) power setting of the active power scheme.
    /// </summary>
    public interface IPowerDcValueApi
    {
        uint ReadValue();

        bool SetValue(uint val);
    }
}
