using System;
using System.ComponentModel;
using System.Reflection;


namespace Torritix.Obviria.FrameworkCore
{
    public static class EnumEx<T> where T : struct
    {

        /// <summary>
        ///     The text of the member's <see cref="DescriptionAttribute" />, else the member's name.
        /// </summary>
        public static string GetDescription(T value)
        {

            string name = value.ToString();
            FieldInfo field = typeof(T).GetField(name);

            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;

        }

    }

}
