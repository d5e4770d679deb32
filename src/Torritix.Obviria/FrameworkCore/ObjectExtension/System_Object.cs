using System;


namespace Torritix.Obviria.FrameworkCore.ObjectExtension
{
    public static class System_Object
    {

        /// <summary>
        ///     Passes the value to the function and returns what it returns.
        /// </summary>
        public static TResult Pipe<T, TResult>(this T value, Func<T, TResult> func)
        {

            return func(value);

        }

    }

}
