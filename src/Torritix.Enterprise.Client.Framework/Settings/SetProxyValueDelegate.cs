using RalveZa.Contract;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Callback that takes an untyped value and returns a Result, unlike
    /// SimpleSetProxyValueDelegate.
    /// </summary>
    public delegate Result SetProxyValueDelegate(object value);
}
