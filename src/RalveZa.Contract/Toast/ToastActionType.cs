namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// How the toast app is activated when the user clicks the toast
    /// </summary>
    public enum ToastActionType
    {
        Foreground,
        Background,
        Protocol
    }
}
