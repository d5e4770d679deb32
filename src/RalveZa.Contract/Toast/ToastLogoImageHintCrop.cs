namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The crop of the app logo image
    /// </summary>
    public enum ToastLogoImageHintCrop
    {
        Default,
        None,
        Circle
    }
}
