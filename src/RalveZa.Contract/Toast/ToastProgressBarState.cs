namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// Whether a progress toast is shown anew or updated in place
    /// </summary>
    public enum ToastProgressBarState
    {
        Updating,
        Display
    }
}
