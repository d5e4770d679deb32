namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The horizontal alignment of an adaptive image
    /// </summary>
    public enum ToastAdaptiveImageAlign
    {
        Default,
        Stretch,
        Left,
        Center,
        Right
    }
}
