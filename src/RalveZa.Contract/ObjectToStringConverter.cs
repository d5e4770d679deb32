/*
 * Lets TypeDescriptor-based conversion turn a TValue into text built by TBuilder; other
 * destination types, or values of other types, go to the base converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using Torritix.Obviria.FrameworkCore.Reflection;

namespace RalveZa.Contract
{
    internal class ObjectToStringConverter<TValue, TBuilder> : TypeConverter where TBuilder : PropertyBuilder, new()
    {
        public override sealed bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(string)) || base.CanConvertTo(context, destinationType);
        }

        public override sealed object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is TValue)
                {
                    TValue resultAsTValue = (TValue)value;
                    // Each call needs a fresh builder because a builder appends to its own buffer,
                    // so a reused one would add the new output after the old.
                    TBuilder resultStringBuilder = new TBuilder();
                    return resultStringBuilder.ToString(resultAsTValue);
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
