using System;
using System.Globalization;


namespace Torritix.Obviria.FrameworkCore
{
    /// <summary>
    ///     <see cref="Convert.ChangeType(object, Type)" /> that also knows enums, nullables, <see cref="DateTime" /> and
    ///     <see cref="TimeSpan" /> text, in the invariant culture.
    /// </summary>
    public static class ConvertEx
    {

        public static object ChangeType(object value, Type conversionType)
        {

            if (value == null)
            {
                return null;
            }

            Type targetType = Nullable.GetUnderlyingType(conversionType) ?? conversionType;

            if (targetType.IsInstanceOfType(value))
            {
                return value;
            }

            if (targetType.IsEnum)
            {
                return value is string text ? Enum.Parse(targetType, text, true) : Enum.ToObject(targetType, value);
            }

            if (value is string source)
            {
                if (targetType == typeof(DateTime))
                {
                    return DateTime.Parse(source, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }

                if (targetType == typeof(TimeSpan))
                {
                    return TimeSpan.Parse(source, CultureInfo.InvariantCulture);
                }
            }

            return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);

        }

    }

}
