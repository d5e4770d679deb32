namespace NetworkPlugin
{
    /// <summary>
    /// Actions of the Network plugin's toasts (buttons and context menu items).
    /// </summary>
    public enum ExpressConnectToastAction
    {
        LaunchNetworkSettingPage,
        ConnectSuggested,
        CancelSuggested,
        APSuggestionContextMenu1,
        HelloOk,
        HelloCancel,
        HelloContextMenu1
    }
}
