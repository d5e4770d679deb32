using System;
using System.Collections.Concurrent;

using Torritix.Obviria.Configuration.Selector;
using Torritix.Obviria.Configuration.Storage;
using Torritix.Obviria.Configuration.Transform;


namespace Torritix.Obviria.Configuration
{
    /// <summary>
    ///     Binds configuration classes to their storages and walks them to reset, import or export their items.
    ///     With <c>recursive</c>, the nested configuration classes are included.
    /// </summary>
    public static class ConfigManager
    {

        static readonly ConcurrentDictionary<Type, ConfigScope> _Scopes = new ConcurrentDictionary<Type, ConfigScope>();

        /// <summary>
        ///     Makes <paramref name="configType" /> read and write through <paramref name="selector" />; returns the
        ///     selector it used before, if any.
        /// </summary>
        public static ConfigSelector Configure(Type configType, ConfigSelector selector, bool recursive)
        {

            ConfigSelector previous = _Scopes.TryGetValue(configType, out ConfigScope scope) ? scope.Selector : null;

            Configure(configType, selector, recursive, "\\" + configType.Name);

            return previous;

        }

        /// <summary>
        ///     Puts every item back to its default value (and metadata).
        /// </summary>
        public static void ResetAll(Type configType, bool recursive)
        {

            foreach (ConfigProperty property in ConfigProperty.GetProperties(configType, false))
            {
                if (property.CanWrite)
                {
                    property.Reset();
                }
            }

            if (recursive)
            {
                foreach (Type nestedType in ConfigProperty.GetNestedConfigTypes(configType))
                {
                    ResetAll(nestedType, true);
                }
            }

        }

        public static void Import(Type configType, IConfigImporter importer, bool recursive)
        {

            importer.Start();
            ImportScope(configType, importer, recursive);
            importer.Finish();

        }

        public static void Export(Type configType, IConfigExporter exporter, bool recursive)
        {

            exporter.Start();
            ExportScope(configType, exporter, recursive);
            exporter.Finish();

        }

        internal static ConfigScope GetScope(Type configType)
        {

            return _Scopes.GetOrAdd(configType, type => new ConfigScope(new FirstReadLastWriteSelector(new MemoryStorage()), "\\" + type.Name));

        }

        static void Configure(Type configType, ConfigSelector selector, bool recursive, string prefix)
        {

            _Scopes[configType] = new ConfigScope(selector, prefix);

            if (recursive)
            {
                foreach (Type nestedType in ConfigProperty.GetNestedConfigTypes(configType))
                {
                    Configure(nestedType, selector, true, prefix + "\\" + nestedType.Name);
                }
            }

        }

        static void ImportScope(Type configType, IConfigImporter importer, bool recursive)
        {

            if (!importer.EnterScope(configType.Name))
            {
                return;
            }

            foreach (ConfigProperty property in ConfigProperty.GetProperties(configType, false))
            {
                if (property.CanWrite && importer.TryGetValue(property.Name, property.ValueType, out object value))
                {
                    property.Import(value);
                }
            }

            if (recursive)
            {
                foreach (Type nestedType in ConfigProperty.GetNestedConfigTypes(configType))
                {
                    ImportScope(nestedType, importer, true);
                }
            }

            importer.ExitScope(configType.Name);

        }

        static void ExportScope(Type configType, IConfigExporter exporter, bool recursive)
        {

            exporter.EnterScope(configType.Name);

            foreach (ConfigProperty property in ConfigProperty.GetProperties(configType, true))
            {
                IConfigValue value = property.GetValue();
                exporter.Add(property.Name, property.ValueType, value.Value, value.IsDefault.GetValueOrDefault(), property.GetMetadata());
            }

            if (recursive)
            {
                foreach (Type nestedType in ConfigProperty.GetNestedConfigTypes(configType))
                {
                    ExportScope(nestedType, exporter, true);
                }
            }

            exporter.ExitScope(configType.Name);

        }

    }

}
