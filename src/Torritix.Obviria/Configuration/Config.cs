using System;
using System.Runtime.CompilerServices;

using Torritix.Obviria.FrameworkCore.IO;


namespace Torritix.Obviria.Configuration
{
    /// <summary>
    ///     Base of a configuration class: its static <see cref="ConfigValue{T}" /> and <see cref="ConfigItem{T}" />
    ///     properties read and write through the selector <see cref="ConfigManager.Configure" /> gave the class
    ///     (memory only until then). Nested configuration classes are its sub-scopes.
    /// </summary>
    public abstract class Config<TSelf> : IConfig where TSelf : Config<TSelf>
    {

        static ConfigScope Scope => ConfigManager.GetScope(typeof(TSelf));

        protected static ConfigValue<T> Get<T>(T defaultValue, [CallerMemberName] string name = null)
        {

            return Scope.GetValue(name, defaultValue);

        }

        protected static void Set<T>(ConfigValue<T> value, [CallerMemberName] string name = null)
        {

            Scope.SetValue(name, value);

        }

        protected static ConfigItem<T> Get<T>(T defaultValue, ConfigMetadata metadata, ConfigValidator<ConfigValue<T>> valueValidator = null,
            ConfigValidator<ConfigMetadata> metadataValidator = null, [CallerMemberName] string name = null)
        {

            return new ConfigItem<T>(Scope, name, defaultValue, metadata, valueValidator, metadataValidator);

        }

        /// <summary>
        ///     Whether <paramref name="path" /> (nested class names, then a public property) names an item of this class.
        /// </summary>
        public static bool Exists(Path<Dot> path)
        {

            return ConfigProperty.Find(typeof(TSelf), path.Parts) != null;

        }

        public static object GetValue(Path<Dot> path)
        {

            return Find(path).GetValue().Value;

        }

        /// <summary>
        ///     Sets the item from outside: the item's check runs first; returns what the check answered (null without one).
        /// </summary>
        public static object SetValue(Path<Dot> path, object value)
        {

            return Find(path).SetValue(value);

        }

        public static ConfigMetadata GetMetadata(Path<Dot> path)
        {

            return Find(path).GetMetadata();

        }

        public static object SetMetadata(Path<Dot> path, ConfigMetadata metadata)
        {

            return Find(path).SetMetadata(metadata);

        }

        static ConfigProperty Find(Path<Dot> path)
        {

            return ConfigProperty.Find(typeof(TSelf), path.Parts) ??
                   throw new ArgumentException($"'{path}' is not an item of {typeof(TSelf).Name}", nameof(path));

        }

    }

}
