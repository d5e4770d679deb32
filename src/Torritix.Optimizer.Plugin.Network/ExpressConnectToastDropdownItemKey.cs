namespace NetworkPlugin
{
    /// <summary>
    /// Dropdown item ids of the Network plugin's toasts.
    /// </summary>
    public enum ExpressConnectToastDropdownItemKey
    {
        HelloDropdownItem1,
        HelloDropdownItem2,
        HelloDropdownItem2Hyphen1,
        HelloDropdownItem2Hyphen2
    }
}
