namespace NetworkPlugin
{
    /// <summary>
    /// Input ids of the Network plugin's toasts.
    /// </summary>
    public enum ExpressConnectToastInputKey
    {
        HelloTextBoxKey,
        HelloTextDropdownKey,
        HelloTextDropdown2Key
    }
}
