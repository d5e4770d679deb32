namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The look of a toast button
    /// </summary>
    public enum ToastButtonType
    {
        Default,
        Positive,
        Activate
    }
}
