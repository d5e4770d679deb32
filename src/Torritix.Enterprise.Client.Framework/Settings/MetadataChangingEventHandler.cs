/*
 * Event handler signature for metadata-changing notifications, taking a sender and
 * MetadataChangingEventArgs.
 */
namespace Torritix.Enterprise.Client.Framework.Settings
{
    public delegate void MetadataChangingEventHandler(object sender, MetadataChangingEventArgs e);
}
