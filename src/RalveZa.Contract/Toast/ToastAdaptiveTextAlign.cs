namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The horizontal alignment of an adaptive text
    /// </summary>
    public enum ToastAdaptiveTextAlign
    {
        Default,
        Auto,
        Left,
        Center,
        Right
    }
}
