using System;


namespace Torritix.Obviria.FrameworkCore.ObjectExtension
{
    public static class System_Action
    {

        /// <summary>
        ///     A function that runs the action and returns the default value of <typeparamref name="TResult" />.
        /// </summary>
        public static Func<TResult> Default<TResult>(this Action action)
        {

            return () =>
            {

                action();

                return default(TResult);

            };

        }

        /// <summary>
        ///     A function that runs the action and returns the default value of <typeparamref name="TResult" />.
        /// </summary>
        public static Func<T, TResult> Default<T, TResult>(this Action<T> action)
        {

            return item =>
            {

                action(item);

                return default(TResult);

            };

        }

    }

}
