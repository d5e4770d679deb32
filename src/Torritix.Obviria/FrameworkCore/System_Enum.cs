using System;
using System.ComponentModel;
using System.Reflection;


namespace Torritix.Obviria.FrameworkCore
{
    public static class System_Enum
    {

        /// <summary>
        ///     The text of the member's <see cref="DescriptionAttribute" />, or its name when it has none.
        /// </summary>
        public static string ToDescription(this Enum value)
        {

            var name = value.ToString();

            var attribute = value.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>();

            return attribute?.Description ?? name;

        }

    }

}
