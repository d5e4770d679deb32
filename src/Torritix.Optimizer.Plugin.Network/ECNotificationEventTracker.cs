namespace NetworkPlugin
{
    /// <summary>
    /// An ExpressConnect notification kept by its name in <see cref="Network"/>.
    /// </summary>
    internal sealed class ECNotificationEventTracker
    {
    }
}
