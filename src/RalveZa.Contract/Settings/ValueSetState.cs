namespace RalveZa.Contract.Settings
{
    /// <summary>
    /// What became of a value that was set
    /// </summary>
    public enum ValueSetState
    {
        Undefined,
        Invalid,
        Applied,
        Reboot,
        Pending
    }
}
