namespace RalveZa.Contract.Toast
{
    /// <summary>
    /// The style of an adaptive text
    /// </summary>
    public enum ToastAdaptiveTextStyle
    {
        Default,
        Caption,
        CaptionSubtle,
        Body,
        BodySubtle,
        Base,
        BaseSubtle,
        Subtitle,
        SubtitleSubtle,
        Title,
        TitleSubtle,
        Header,
        HeaderSubtle
    }
}
