/*
 * Three-valued origin tag, with Undefined as the zero default, then Internal and External.
 */
namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    public enum PluginChangeSource
    {
        Undefined = 0,

        Internal,

        External
    }
}
