using Torritix.Obviria.FrameworkCore;
using Serialize.Linq.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace RalveZa.Contract.Settings
{
    /// <summary>
    /// Item of settings
    /// <para>
    /// Holds owner, name, value and metadata
    /// </para>
    /// </summary>
    [Serializable]
    [DataContractAttribute(Name = "SettingsItem")]
    [TypeConverter(typeof(ObjectToStringConverter<SettingsItem, SettingsItemPropertyBuilder>))]
    public class SettingsItem
    {
        /// <summary>
        /// Constructor which creates a settings item
        /// </summary>
        /// <param name="owner">The owner of the settings item</param>
        /// <param name="name">The localizable name of the settings item</param>
        /// <param name="value">The localizable value of the settings item</param>
        /// <param name="metadata">The metadata for the settings item</param>
        public SettingsItem(SettingsOwner owner, DisplayableValue<SettingsName> name, DisplayableValue<object> value, SettingsItemMetadata metadata)
        {
            this.Owner = owner;
            this.Name = name;
            this.Value = value;
            this.Metadata = metadata;
        }

        /// <summary>
        /// The owner of the settings item
        /// </summary>
        [DataMemberAttribute(Name = "Owner")]
        public SettingsOwner Owner { get; protected set; }

        /// <summary>
        /// The localizable name of the settings item
        /// </summary>
        [DataMemberAttribute(Name = "Name")]
        public DisplayableValue<SettingsName> Name { get; protected set; }

        /// <summary>
        /// The localizable value of the settings item
        /// </summary>
        [DataMemberAttribute(Name = "Value")]
        public DisplayableValue<object> Value { get; protected set; }

        /// <summary>
        /// The metadata of the settings item
        /// </summary>
        [DataMemberAttribute(Name = "Metadata")]
        public SettingsItemMetadata Metadata { get; protected set; }
    }

    internal class SettingsItemPropertyBuilder : PropertyBuilder
    {
        protected override void AppendProperties(object value)
        {
            var settings = (SettingsItem)value;

            AppendProperty(nameof(settings.Owner), settings.Owner.ToString());
            AppendProperty(nameof(settings.Name), (string)settings.Name.Invariant);
            var valueObject = settings.Value.Invariant;
            string valueObjectString;
            if (valueObject is null)
            {
                valueObjectString = "<null>";
            }
            else
            {
                var valueObjectType = valueObject.GetType();
                if (valueObjectType != typeof(string)
                    && (TryGetArrayItemType(valueObjectType, out var itemType) || TryGetEnumerableItemType(valueObjectType, out itemType))
                    && valueObject is System.Collections.IEnumerable list)
                {
                    var itemConverter = TypeDescriptor.GetConverter(itemType);
                    valueObjectString = "[ " + string.Join(", ", list.Cast<object>().Select(item => itemConverter.ConvertToString(item))) + " ] -> " + Torritix.Obviria.FrameworkCore.ObjectExtension.System_Type.GetFullNameCached(valueObjectType);
                }
                else
                {
                    var valueStringConverted = TypeDescriptor.GetConverter(valueObjectType).ConvertToString(valueObject);
                    valueObjectString = valueStringConverted != string.Empty
                        ? valueStringConverted + " -> " + Torritix.Obviria.FrameworkCore.ObjectExtension.System_Type.GetFullNameCached(valueObjectType)
                        : "<empty>";
                }
            }
            AppendProperty(nameof(settings.Value), valueObjectString);

            var metadata = settings.Metadata;
            AppendProperty(nameof(metadata.Description), metadata.Description.Invariant);
            var supportedValueStringsString = metadata.SupportedValues is DisplayableValue<string>[] supportedValueStrings
                ? "[ " + string.Join(", ", supportedValueStrings) + " ]"
                : "<null>";
            AppendProperty(nameof(metadata.SupportedValues), supportedValueStringsString);
            AppendProperty(nameof(metadata.IsReadOnly), metadata.IsReadOnly.ToString());
            AppendProperty(nameof(metadata.IsInternal), metadata.IsInternal.ToString());
            AppendProperty(nameof(metadata.IsLocked), metadata.IsLocked.ToString());
        }

        internal static bool TryGetArrayItemType(Type settingsValueType, out Type itemType)
        {
            if (settingsValueType.IsArray)
            {
                itemType = settingsValueType.GetElementType();
                return itemType != null;
            }

            itemType = null;
            return false;
        }

        internal static bool TryGetEnumerableItemType(Type settingsValueType, out Type itemType)
        {
            var genericArguments = Torritix.Obviria.FrameworkCore.ObjectExtension.System_Type.BaseInterfaces(settingsValueType)
                .FirstOrDefault(item => item.IsGenericType && item.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments();
            if (genericArguments != null && genericArguments.Length == 1)
            {
                itemType = genericArguments[0];
                return true;
            }

            itemType = null;
            return false;
        }
    }

    [Serializable]
    [DataContractAttribute(Name = "SettingsItemMetadata")]
    [TypeConverter(typeof(ObjectToStringConverter<SettingsItem, SettingsItemPropertyBuilder>))]
    public class SettingsItemMetadata
    {
        [DataMemberAttribute(Name = "Description")]
        public DisplayableValue<string> Description { get; protected set; }

        [DataMemberAttribute(Name = "SupportedValues")]
        public DisplayableValue<string>[] SupportedValues { get; protected set; }

        [DataMemberAttribute(Name = "IsReadOnly")]
        public bool IsReadOnly { get; protected set; }

        [DataMemberAttribute(Name = "IsInternal")]
        public bool IsInternal { get; protected set; }

        [DataMemberAttribute(Name = "IsLocked")]
        public bool IsLocked { get; protected set; }

        public SettingsItemMetadata(DisplayableValue<string> description, DisplayableValue<string>[] supportedValues, bool isReadOnly, bool isInternal, bool isLocked)
        {
            this.Description = description;
            this.SupportedValues = supportedValues;
            this.IsReadOnly = isReadOnly;
            this.IsInternal = isInternal;
            this.IsLocked = isLocked;
        }
    }

    /// <summary>
    /// Name of settings
    /// <para>
    /// Holds the separated name parts
    /// </para>
    /// </summary>
    [Serializable]
    [DataContractAttribute(Name = "SettingsName")]
    [TypeConverter(typeof(SettingsNameConverter))]
    public struct SettingsName
    {
        private const string DELIMITER = ".";

        [DataMemberAttribute(Name = "Value")] private string _Value;
        private string[] _ValueArray;

        private string Value => _Value;

        private string[] ValueArray => _ValueArray ?? (_ValueArray = _Value == string.Empty ? new string[0] : _Value.Split(new[] {DELIMITER}, StringSplitOptions.None));

        public string this[int index] => ValueArray[index];

        /// <summary>
        /// The count of the name's part(s)
        /// </summary>
        public int PartCount => ValueArray.Length;

        /// <summary>
        /// Check if the <see cref="PartCount"/> is zero
        /// </summary>
        public bool IsEmpty => PartCount == 0;

        /// <summary>
        /// A convenience property to get the first item or <see cref="string.Empty"/> as fallback
        /// </summary>
        public string FirstPart => PartCount <= 0 ? string.Empty : ValueArray[0];

        /// <summary>
        /// A convenience property to get the last item or <see cref="string.Empty"/> as fallback
        /// </summary>
        public string LastPart => PartCount <= 0 ? string.Empty : ValueArray[PartCount - 1];

        /// <summary>
        /// Creates a settings' name from a unique settings' name part
        /// </summary>
        public SettingsName(string name)
        {
            _Value = name ?? string.Empty;
            _ValueArray = null;
        }

        /// <summary>
        /// Creates a settings' name from several settings' name parts
        /// </summary>
        public SettingsName(params string[] nameArray)
        {
            _Value = string.Join(DELIMITER, nameArray);
            _ValueArray = null;
        }

        /// <summary>
        /// Get a sub-name from a given start index and length
        /// </summary>
        /// <returns>A new <see cref="SettingsName"/> representing the sub-name</returns>
        public SettingsName SubName(int startIndex, int length)
        {
            if (length > 0)
            {
                var destinationArray = new string[length];
                Array.Copy(ValueArray, startIndex, destinationArray, 0, length);
                return new SettingsName(destinationArray);
            }
            else
            {
                return new SettingsName(string.Empty);
            }
        }

        /// <summary>
        /// Get a sub-name from a given start index
        /// </summary>
        /// <returns>A new <see cref="SettingsName"/> representing the sub-name</returns>
        public SettingsName SubName(int startIndex)
        {
            return SubName(startIndex, PartCount - startIndex);
        }

        /// <summary>
        /// Get a new <see cref="SettingsName"/> without the first empty ancestor name parts
        /// </summary>
        /// <returns>A new <see cref="SettingsName"/> without empty first parts</returns>
        public SettingsName TrimStart()
        {
            var partCount = PartCount;
            var startIndex = 0;
            while (startIndex < partCount && ValueArray[startIndex] == string.Empty)
                startIndex++;

            if (startIndex <= 0)
                return this;

            return SubName(startIndex);
        }

        /// <summary>
        /// Get a new <see cref="SettingsName"/> without the last empty descendant name parts
        /// </summary>
        /// <returns>A new <see cref="SettingsName"/> without empty last parts</returns>
        public SettingsName TrimEnd()
        {
            var partCount = PartCount;
            var length = partCount;
            while (length > 0 && ValueArray[length - 1] == string.Empty)
                length--;

            if (length >= partCount)
                return this;

            return SubName(0, length);
        }

        public override int GetHashCode()
        {
            return _Value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is SettingsName settingsName)
                // By design, the 'equals' use the values only, there is not need to use the splitted array content to compare
                return settingsName._Value.Equals(_Value);

            return false;
        }

        /// <summary>
        /// Convert <see cref="SettingsName"/> to string value
        /// </summary>
        /// <returns>A string value which represents the settings' name</returns>
        public override string ToString()
        {
            return _Value ?? "null";
        }

        /// <summary>
        /// Explicit conversion to array of the splitted settings' name
        /// </summary>
        /// <param name="name">The source settings' name</param>
        public static explicit operator string[](SettingsName name)
        {
            return name.ValueArray;
        }

        /// <summary>
        /// Implicit conversion to the settings' name's full string
        /// </summary>
        /// <param name="name">The source settings' name</param>
        public static implicit operator string(SettingsName name)
        {
            return name._Value;
        }

        /// <summary>
        /// Implicit conversion from string to <see cref="SettingsName"/>
        /// </summary>
        /// <param name="name">The source value of the full settings' name</param>
        public static implicit operator SettingsName(string name)
        {
            return new SettingsName(name);
        }

        /// <summary>
        /// Compares two <see cref="SettingsName"/>
        /// </summary>
        public static bool operator ==(SettingsName left, SettingsName right)
        {
            return left.Equals(right);
        }

        /// <summary>
        /// Compares two <see cref="SettingsName"/>
        /// </summary>
        public static bool operator !=(SettingsName left, SettingsName right)
        {
            return !left.Equals(right);
        }
    }

    internal class SettingsNameConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || destinationType == typeof(SettingsName) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string s)
            {
                return new SettingsName(s);
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is SettingsName sn)
            {
                return sn.ToString();
            }

            if (destinationType == typeof(SettingsName) && value is string str)
            {
                return new SettingsName(str);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
