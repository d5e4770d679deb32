namespace Torritix.Client.Framework.Common.Service.Payload
{
    /// <summary>
    /// The payload plugin that installs what auto-update has queued.
    /// </summary>
    public interface IUpdateManagerPlugin
    {
    }
}
