/*
 * Configuration class with no members of its own; everything it does comes from Config<Settings>.
 */
using Torritix.Obviria.Configuration;

namespace RalveZa.Plugin.Battery
{
    public sealed class Settings : Config<Settings>
    {
    }
}
