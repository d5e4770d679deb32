using System;
using RalveZa.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Represents the event data associated with a metadata changed event.
    /// </summary>
    public class MetadataChangedEventArgs : EventArgs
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
        /// The constructor is internal, so only this assembly raises the event. Name and Metadata
        /// cannot be changed after creation.
        /// </summary>
        internal MetadataChangedEventArgs(SettingsName name, SettingsBaseItemMetadata metadata)
        {
            Name = name;
            Metadata = metadata;
        }
    }
}
