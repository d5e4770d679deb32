using Torritix.Obviria.FrameworkCore;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace RalveZa.Contract.Settings
{
    /// <summary>
    /// Hold metadata about a settings item
    /// </summary>
    [Serializable]
    [DataContractAttribute(Name = "SettingsBaseItemMetadata")]
    public class SettingsBaseItemMetadata
    {
        /// <summary>
        /// Creates a <see cref="SettingsBaseItemMetadata"/>
        /// <para>
        /// Every parameters is optionnal and an omitted parameter equals to an invalid optional, i.e. <see cref="Optional{T}.IsValid"/> returns <see langword="false"/> to this parameter.
        /// </para>
        /// </summary>
        /// <param name="description">Optionnal description of settings item</param>
        /// <param name="supportedValues">Optionnal array of supported values for setting item</param>
        /// <param name="isReadOnly">Optionnal setting if read-only status for settings item</param>
        /// <param name="isInternal">Optionnal setting if internal status for settings item</param>
        /// <param name="isLocked">Optionnal setting if locked status for settings item</param>
        public SettingsBaseItemMetadata(Optional<string> description = default(Optional<string>), Optional<string[]> supportedValues = default(Optional<string[]>), Optional<bool> isReadOnly = default(Optional<bool>), Optional<bool> isInternal = default(Optional<bool>), Optional<bool> isLocked = default(Optional<bool>))
        {
            this.Description = description;
            this.SupportedValues = supportedValues;
            this.IsReadOnly = isReadOnly;
            this.IsInternal = isInternal;
            this.IsLocked = isLocked;
        }

        /// <summary>
        /// The description of settings item
        /// </summary>
        [DataMemberAttribute(Name = "Description")]
        public Optional<string> Description { get; protected set; }

        /// <summary>
        /// The array of supported values of the settings item
        /// </summary>
        [DataMemberAttribute(Name = "SupportedValues")]
        public Optional<string[]> SupportedValues { get; protected set; }

        /// <summary>
        /// The flag to control whether the setting is read-only or not
        /// </summary>
        [DataMemberAttribute(Name = "IsReadOnly")]
        public Optional<bool> IsReadOnly { get; protected set; }

        /// <summary>
        /// The flag to control whether the setting is internal or not
        /// </summary>
        [DataMemberAttribute(Name = "IsInternal")]
        public Optional<bool> IsInternal { get; protected set; }

        /// <summary>
        /// The flag to control whether the setting is locked or not
        /// </summary>
        [DataMemberAttribute(Name = "IsLocked")]
        public Optional<bool> IsLocked { get; protected set; }
    }
}
