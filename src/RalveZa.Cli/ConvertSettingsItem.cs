using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Torritix.Obviria.FrameworkCore;
using RalveZa.Contract;
using RalveZa.Contract.Settings;

namespace RalveZa.Cli
{
    /// <summary>
    /// This is a static internal class ConvertSettingsItem with methods to convert SettingsItem to a string.
    /// </summary>
    internal static class ConvertSettingsItem
    {
        /// <summary>
        /// Indentation placed before each property line.
        /// </summary>
        private const string INDENT = "   ";

        /// <summary>
        /// This is an extension method for StringBuilder which appends the given values as in name value format into a string builder.
        /// </summary>
        /// <param name="builder">A StringBuilder.</param>
        /// <param name="name">Name of the object to be appended.</param>
        /// <param name="value">Value of the object to be appended.</param>
        private static void AppendProperty(this StringBuilder builder, string name, string value)
        {
            builder.Append(INDENT);
            builder.Append(name);
            builder.Append(": ");
            builder.AppendLine(value);
        }

        /// <summary>
        /// This method returns a type condition by checking if the value type is an array.
        /// </summary>
        /// <param name="settingsValueType">A value type.</param>
        /// <param name="itemType">A sub value type from the parameter settingsValueType.</param>
        /// <returns>A boolean true or false.</returns>
        private static bool TryGetArrayItemType(System.Type settingsValueType, out System.Type itemType)
        {
            if (settingsValueType.IsArray)
            {
                itemType = settingsValueType.GetElementType();
                return itemType != null;
            }

            itemType = null;
            return false;
        }

        /// <summary>
        /// This method returns a type condition by checking if the value type implements a generic IEnumerable.
        /// </summary>
        /// <param name="settingsValueType">A value type.</param>
        /// <param name="itemType">A sub value type from the parameter settingsValueType.</param>
        /// <returns>A boolean true or false.</returns>
        private static bool TryGetEnumerableItemType(System.Type settingsValueType, out System.Type itemType)
        {
            System.Type[] genericArguments = Torritix.Obviria.FrameworkCore.ObjectExtension.System_Type.BaseInterfaces(settingsValueType).FirstOrDefault(item => item.IsGenericType && item.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>))?.GetGenericArguments();
            if (genericArguments != null && genericArguments.Length == 1)
            {
                itemType = genericArguments[0];
                return true;
            }

            itemType = null;
            return false;
        }
        
        private static bool ShouldExclude(SettingsItem item)
        {
            var n = item.Name.Invariant;
            return n.PartCount == 4 && n.FirstPart == "ILorveVan" && (n[1] == "Suggestions" || n[1] == "StickyBanners");
        }

        /// <summary>
        /// This method converts the given SettingsItem to a string and into a list of name value pairs.
        /// </summary>
        /// <param name="settingsItem">A setting item object.</param>
        /// <returns>A string representing the given settings item.</returns>
        public static string ToString(SettingsItem settingsItem)
        {
            if (ShouldExclude(settingsItem))
            {
                return null;
            }

            // Output format
            // Name: DisplayBrightnessOnAC
            //    Value: 100
            //    Description: Set Brightness for all displays connected
            //    SupportedValues: [Today's Default, 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100]   Either 1) probable values or 2) range value in the form of [Min,Max,Step]
            //    IsReadOnly: False

            // Name:
            StringBuilder result = new StringBuilder();
            result.AppendProperty("Name", settingsItem.Name.Invariant.ToString().Substring(1));

            // Value:
            string value;
            object invariant = ((DisplayableValue<object>)settingsItem.Value).Invariant;
            if (invariant != null)
            {
                System.Type valueType = invariant.GetType();
                if (valueType != typeof(string) &&
                    (TryGetArrayItemType(valueType, out var itemType) || TryGetEnumerableItemType(valueType, out itemType)) &&
                    invariant is IEnumerable settingsValueList)
                {
                    TypeConverter itemConverter = TypeDescriptor.GetConverter(itemType);
                    string valueItems = string.Join(", ", settingsValueList.Cast<object>().Select(item => itemConverter.ConvertToString(item)));
                    value = "[ " + valueItems + " ]";
                }
                else
                {
                    value = TypeDescriptor.GetConverter(valueType).ConvertToString(invariant);
                    if (value == string.Empty)
                    {
                        value = "<empty>";
                    }
                }
            }
            else
            {
                value = "<null>";
            }

            result.AppendProperty("Value", value);

            // Description:
            SettingsItemMetadata settingsMeta = settingsItem.Metadata;
            result.AppendProperty("Description", settingsMeta.Description.Invariant);

            // SupportedValues:
            string supportedValues;
            DisplayableValue<string>[] displayableValues = settingsMeta.SupportedValues;
            if (displayableValues != null)
            {
                string items = string.Join(", ", displayableValues.Select(s => s.Invariant));
                supportedValues = "[ " + items + " ]";
            }
            else
            {
                supportedValues = "<null>";
            }

            result.AppendProperty("SupportedValues", supportedValues);

            // IsReadOnly:
            result.AppendProperty("IsReadOnly", settingsMeta.IsReadOnly.ToString());

            // IsLocked:
            result.AppendProperty("IsLocked", settingsMeta.IsLocked.ToString());

            return result.ToString();
        }
    }
}
