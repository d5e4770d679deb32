using System.ComponentModel;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Represents the event data associated with a metadata changing event.
    /// </summary>
    public class MetadataChangingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Gets settings property name.
        /// </summary>
        public SettingsName Name { get; }

        /// <summary>
        /// Gets settings property metadata.
        /// </summary>
        public SettingsBaseItemMetadata Metadata { get; }
        /// <summary>
        /// This derives from CancelEventArgs, so a handler can set Cancel to veto the metadata
        /// change. The constructor is internal, so only this assembly creates it.
        /// </summary>
        internal MetadataChangingEventArgs(SettingsName name, SettingsBaseItemMetadata metadata)
        {
            Name = name;
            Metadata = metadata;
        }
    }
}
