using System.Collections.Generic;
using System.Linq;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Represents a settings item that contains localized values.
    /// </summary>
    public sealed class LocalizedSettingsItem
    {
        /// <summary>
        /// Gets localized type name from resource.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets localized type description from resource.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets localized value map from resource.
        /// </summary>
        public Dictionary<string, string> ValueMap { get; private set; }

        /// <summary>
        /// Initializes the new instance of <see cref="LocalizedSettingsItem"/> class with the specified parameters.
        /// </summary>
        /// <param name="name">Localized settings type name.</param>
        /// <param name="description">Localized settings type description.</param>
        /// <param name="valueMap">Localized value map.</param>
        public LocalizedSettingsItem(string name, string description, Dictionary<string, string> valueMap)
        {
            // No argument is checked for null.
            Name = name;
            Description = description;
            // The dictionary is stored by reference, not copied, so the caller's later edits
            // change this item's map.
            ValueMap = valueMap;
        }
    }
}
