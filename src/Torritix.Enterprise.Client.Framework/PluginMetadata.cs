/*
 * Reads a plugin type's contract interface and its PluginInfo values once per TPlugin in the
 * static constructor, and exposes them as static properties. A type that breaks either rule throws
 * from the static constructor. The error appears as TypeInitializationException on the first
 * access to any member, and again on every later access.
 */
using System;
using System.Linq;
using System.Reflection;
using RalveZa.Contract;

namespace Torritix.Enterprise.Client.Framework
{
    public static class PluginMetadata<TPlugin>
    {
        static PluginMetadata()
        {
            var pluginType = typeof(TPlugin);
            // GetInterfaces also returns inherited interfaces, and IContract itself is excluded
            // because it does not derive from itself. Example: a type implementing IFoo :
            // IContract yields IFoo; also implementing IBar : IContract gives two matches, and the
            // constructor throws.
            var list = pluginType
                          .GetInterfaces()
                          .Where(item => item.IsInterface && item.GetInterfaces().Any(subItem => subItem == typeof(IContract)))
                          .ToList();
            if (list.Count == 1)
            {
                ContractType = list[0];
            }
            else
            {
                throw new InvalidOperationException("Generic argument is expected to be an object implementing a single IContract inherited interface");
            }

            // inherit is false, so a PluginInfo on a base class does not count; exactly one must
            // sit on TPlugin itself.
            var attributeArray = pluginType.GetCustomAttributes(typeof(PluginInfo), false);
            if (attributeArray.Length == 1)
            {
                var info = (PluginInfo)attributeArray[0];
                Id = info.Id;
                Name = info.Name;
                Version = info.Version;
                Description = info.Description;
            }
            else
            {
                throw new InvalidOperationException("Generic argument is expected to be an object decorated with a single PluginInfo attribute");
            }
        }

        public static Type ContractType { get; }

        public static string Id { get; }

        public static string Name { get; }

        public static string Version { get; }

        public static string Description { get; }
    }
}
