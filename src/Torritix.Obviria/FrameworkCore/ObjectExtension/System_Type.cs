using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;


namespace Torritix.Obviria.FrameworkCore.ObjectExtension
{
    /// <summary>
    ///     Extensions of <see cref="Type" /> whose answers are kept once computed.
    /// </summary>
    public static class System_Type
    {

        static readonly ConcurrentDictionary<Type, string> _FullNames                  = new ConcurrentDictionary<Type, string>();
        static readonly ConcurrentDictionary<Type, string> _AssemblyQualifiedNames     = new ConcurrentDictionary<Type, string>();

        public static string GetFullNameCached(this Type type)
        {

            return _FullNames.GetOrAdd(type, item => item.FullName);

        }

        public static string GetAssemblyQualifiedNameCached(this Type type)
        {

            return _AssemblyQualifiedNames.GetOrAdd(type, item => item.AssemblyQualifiedName);

        }

        /// <summary>
        ///     The type itself when it is an interface, followed by every interface it implements.
        /// </summary>
        public static IEnumerable<Type> BaseInterfaces(this Type type)
        {

            return (type.IsInterface ? new[] {type} : Enumerable.Empty<Type>()).Concat(type.GetInterfaces());

        }

    }

}
