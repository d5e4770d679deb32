using System;


namespace Torritix.Obviria.FrameworkCore.Reflection
{
    /// <summary>
    ///     Finds types by their assembly-qualified names.
    /// </summary>
    public static class TypeEx
    {

        public static Type GetType(string typeName)
        {

            return Type.GetType(typeName, true);

        }

    }

}
