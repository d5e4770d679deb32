/*
 * Turns an enum value into display text, reading its DescriptionAttribute by reflection and
 * falling back to the member name.
 */
using System;
using System.ComponentModel;

namespace RalveZa.Plugin.ProximitySensor.Constants
{
    public static class EnumExtensionMethods
    {
        public static string GetEnumDescription(this Enum enumValue)
        {
            // The field is looked up by the value's name, so the value must match one declared
            // member.
            var descriptions = (DescriptionAttribute[])enumValue.GetType().GetField(enumValue.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            if(descriptions.Length > 0)
            {
                return descriptions[0].Description;
            }
            else
            {
                return enumValue.ToString();
            }
        }
    }
}
