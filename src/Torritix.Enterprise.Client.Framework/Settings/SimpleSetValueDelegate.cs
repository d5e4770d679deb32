namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Callback that takes an untyped value and returns nothing, unlike SetProxyValueDelegate.
    /// </summary>
    public delegate void SimpleSetProxyValueDelegate(object value);
}
