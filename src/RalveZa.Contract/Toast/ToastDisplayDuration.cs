namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// How long a toast stays on screen
    /// </summary>
    public enum ToastDisplayDuration
    {
        Short,
        Long
    }
}
