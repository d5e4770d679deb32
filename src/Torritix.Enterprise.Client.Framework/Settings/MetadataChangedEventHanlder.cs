/*
 * Event handler signature for metadata-changed notifications, taking a sender and
 * MetadataChangedEventArgs.
 */
namespace Torritix.Enterprise.Client.Framework.Settings
{
    public delegate void MetadataChangedEventHandler(object sender, MetadataChangedEventArgs e);
}
