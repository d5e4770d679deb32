using System;


namespace Torritix.Obviria.FrameworkCore.Reflection
{
    /// <summary>
    ///     Creates instances through their parameterless constructor, public or not.
    /// </summary>
    public static class ActivatorEx
    {

        public static object CreateInstance(Type type)
        {

            return Activator.CreateInstance(type, true);

        }

    }

}
