using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

using Torritix.Obviria.FrameworkCore;


namespace Torritix.Obviria.Configuration
{
    /// <summary>
    ///     The AppConfig XML layout shared by <see cref="Storage.XmlFileStorage" /> and <see cref="Transform.XmlImporter" />:
    ///     <c>Configuration/Group[@Name]…/Property[@Name]</c> holding a <c>Value</c> or a <c>ValueList</c> of <c>Value</c>s;
    ///     <c>Null="true"</c> marks a null value.
    /// </summary>
    internal static class XmlConfigFormat
    {

        internal const string CONFIGURATION = "Configuration";
        internal const string GROUP = "Group";
        internal const string PROPERTY = "Property";
        internal const string NAME = "Name";
        internal const string VALUE = "Value";
        internal const string VALUE_LIST = "ValueList";
        internal const string NULL = "Null";

        internal static bool CanStore(Type type)
        {

            Type valueType = type.IsArray ? type.GetElementType() : type;
            valueType = Nullable.GetUnderlyingType(valueType) ?? valueType;

            return (valueType.IsPrimitive && valueType != typeof(IntPtr) && valueType != typeof(UIntPtr)) ||
                   valueType.IsEnum ||
                   valueType == typeof(string) ||
                   valueType == typeof(decimal) ||
                   valueType == typeof(DateTime) ||
                   valueType == typeof(TimeSpan);

        }

        internal static XElement FindChild(XElement parent, string elementName, string name)
        {

            return parent.Elements(elementName).FirstOrDefault(item => (string)item.Attribute(NAME) == name);

        }

        /// <summary>
        ///     The <c>Property</c> element of a <c>\Group\…\Property</c> key, made on the way when <paramref name="create" />.
        /// </summary>
        internal static XElement FindProperty(XElement root, string fullKey, bool create)
        {

            string[] parts = fullKey.Split(new[] {'\\'}, StringSplitOptions.RemoveEmptyEntries);

            XElement current = root;
            for (int i = 0; i < parts.Length && current != null; ++i)
            {
                string elementName = i < parts.Length - 1 ? GROUP : PROPERTY;
                XElement child = FindChild(current, elementName, parts[i]);
                if (child == null && create)
                {
                    child = new XElement(elementName, new XAttribute(NAME, parts[i]));
                    current.Add(child);
                }

                current = child;
            }

            return current;

        }

        internal static bool HasValue(XElement property)
        {

            return property.Element(VALUE) != null || property.Element(VALUE_LIST) != null;

        }

        internal static object ReadValue(XElement property, Type type)
        {

            XElement single = property.Element(VALUE);
            if (!type.IsArray)
            {
                return single == null ? null : ReadText(single, type);
            }

            XElement list = property.Element(VALUE_LIST);
            if (list == null && (single == null || IsNull(single)))
            {
                return null;
            }

            XElement[] items = list != null ? list.Elements(VALUE).ToArray() : new[] {single};
            Type elementType = type.GetElementType();
            Array array = Array.CreateInstance(elementType, items.Length);
            for (int i = 0; i < items.Length; ++i)
            {
                array.SetValue(ReadText(items[i], elementType), i);
            }

            return array;

        }

        internal static void WriteValue(XElement property, object value)
        {

            RemoveValue(property);

            property.AddFirst(value is Array array
                ? new XElement(VALUE_LIST, array.Cast<object>().Select(CreateValue))
                : CreateValue(value));

        }

        internal static void RemoveValue(XElement property)
        {

            property.Elements().Where(item => item.Name == VALUE || item.Name == VALUE_LIST).Remove();

        }

        static object ReadText(XElement value, Type type)
        {

            return IsNull(value) ? null : ConvertEx.ChangeType(value.Value, type);

        }

        static bool IsNull(XElement value)
        {

            return (bool?)value.Attribute(NULL) == true;

        }

        static XElement CreateValue(object value)
        {

            switch (value)
            {
                case null:
                    return new XElement(VALUE, new XAttribute(NULL, true));
                case DateTime dateTime:
                    return new XElement(VALUE, dateTime.ToString("o", CultureInfo.InvariantCulture));
                case TimeSpan timeSpan:
                    return new XElement(VALUE, timeSpan.ToString("c", CultureInfo.InvariantCulture));
                case float single:
                    return new XElement(VALUE, single.ToString("R", CultureInfo.InvariantCulture));
                case double number:
                    return new XElement(VALUE, number.ToString("R", CultureInfo.InvariantCulture));
                case IFormattable formattable:
                    return new XElement(VALUE, formattable.ToString(null, CultureInfo.InvariantCulture));
                default:
                    return new XElement(VALUE, value.ToString());
            }

        }

    }

}
