namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The crop of an adaptive image
    /// </summary>
    public enum ToastAdaptiveImageCrop
    {
        Default,
        None,
        Circle
    }
}
