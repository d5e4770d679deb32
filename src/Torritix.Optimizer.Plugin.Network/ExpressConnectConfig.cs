using Torritix.Obviria.Configuration;

namespace NetworkPlugin
{
    /// <summary>
    /// Configuration of the Network plugin (AppConfig group of the plugin).
    /// </summary>
    internal sealed class ExpressConnectConfig : Config<ExpressConnectConfig>
    {
    }
}
