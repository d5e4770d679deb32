using System;
using System.Collections.Generic;


namespace Torritix.Obviria.FrameworkCore.ObjectExtension
{
    public static class System_Collections_Generic_IEnumerable
    {

        /// <summary>
        ///     Runs the action on each item, in order.
        /// </summary>
        public static void Execute<T>(this IEnumerable<T> source, Action<T> action)
        {

            foreach (T item in source)
            {

                action(item);

            }

        }

    }

}
