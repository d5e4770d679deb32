using System;


namespace Torritix.Obviria.FrameworkCore
{
    /// <summary>
    ///     Translates the members of two enums that share member names, in both directions.
    /// </summary>
    public static class EnumConverter<TFirst, TSecond>
        where TFirst : struct, Enum
        where TSecond : struct, Enum
    {

        public static TSecond Translate(TFirst value)
        {

            return (TSecond) Enum.Parse(typeof(TSecond), value.ToString());

        }

        public static TFirst Translate(TSecond value)
        {

            return (TFirst) Enum.Parse(typeof(TFirst), value.ToString());

        }

    }

}
