using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Torritix.Client.Framework.Common.PluginSource
{
    /// <summary>
    /// Collects the plugin types (classes implementing <typeparamref name="T"/>) of the assemblies in plugin folders.
    /// </summary>
    public class PluginSourcesBuilder<T>
    {
        private readonly Log _Log;

        private readonly List<Type> _Sources = new List<Type>();

        public PluginSourcesBuilder(Log log)
        {
            _Log = log;
        }

        /// <summary>
        /// Adds the plugin types of the assemblies in <paramref name="directory"/> whose file names match one of the wildcards.
        /// </summary>
        /// <param name="fileFilter">When given, only the files it accepts.</param>
        public PluginSourcesBuilder<T> AddDirectory(string directory, string[] wildcards, Func<string, bool> fileFilter)
        {
            if (!Directory.Exists(directory))
            {
                _Log?.Error("Plugin folder not found: " + directory);
                return this;
            }

            var files = wildcards.SelectMany(wildcard => Directory.GetFiles(directory, wildcard)).Distinct();
            foreach (var file in files.Where(f => fileFilter == null || fileFilter(f)))
            {
                var types = Assembly.LoadFrom(file).GetTypes()
                    .Where(type => type.IsClass && !type.IsAbstract && typeof(T).IsAssignableFrom(type))
                    .ToList();
                _Log?.Trace($"{file}: {types.Count} plugin(s)");
                _Sources.AddRange(types);
            }
            return this;
        }

        public IEnumerable<Type> Build()
        {
            return _Sources.ToList();
        }
    }
}
