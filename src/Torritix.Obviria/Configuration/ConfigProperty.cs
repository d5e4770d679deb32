using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Torritix.Obviria.FrameworkCore;


namespace Torritix.Obviria.Configuration
{
    /// <summary>
    ///     A static <see cref="ConfigValue{T}" /> or <see cref="ConfigItem{T}" /> property of a configuration class.
    /// </summary>
    internal sealed class ConfigProperty
    {

        readonly PropertyInfo _Property;
        readonly bool _IsItem;

        ConfigProperty(PropertyInfo property, bool isItem)
        {

            _Property = property;
            _IsItem = isItem;
            ValueType = property.PropertyType.GetGenericArguments()[0];

        }

        internal string Name => _Property.Name;

        internal Type ValueType { get; }

        internal bool CanWrite => _IsItem || _Property.GetSetMethod(true) != null;

        IConfigItem Item => (IConfigItem)_Property.GetValue(null);

        internal static bool IsConfigType(Type type)
        {

            for (Type current = type?.BaseType; current != null; current = current.BaseType)
            {
                if (current.IsGenericType && current.GetGenericTypeDefinition() == typeof(Config<>))
                {
                    return true;
                }
            }

            return false;

        }

        internal static IEnumerable<Type> GetNestedConfigTypes(Type configType)
        {

            // A class nested in a generic class is generic over the same arguments.
            return configType.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic)
                .Select(type => type.IsGenericTypeDefinition && configType.IsConstructedGenericType ? type.MakeGenericType(configType.GetGenericArguments()) : type)
                .Where(IsConfigType);

        }

        internal static IEnumerable<ConfigProperty> GetProperties(Type configType, bool publicOnly)
        {

            BindingFlags flags = BindingFlags.Static | BindingFlags.DeclaredOnly | BindingFlags.Public | (publicOnly ? 0 : BindingFlags.NonPublic);

            foreach (PropertyInfo property in configType.GetProperties(flags))
            {
                Type type = property.PropertyType;
                if (type.IsGenericType && property.GetIndexParameters().Length == 0)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    if (definition == typeof(ConfigValue<>) || definition == typeof(ConfigItem<>))
                    {
                        yield return new ConfigProperty(property, definition == typeof(ConfigItem<>));
                    }
                }
            }

        }

        /// <summary>
        ///     The public property at <paramref name="parts" /> (nested class names, then the property name), or null.
        /// </summary>
        internal static ConfigProperty Find(Type configType, string[] parts)
        {

            if (parts.Length == 0)
            {
                return null;
            }

            Type type = configType;
            for (int i = 0; i < parts.Length - 1 && type != null; ++i)
            {
                type = GetNestedConfigTypes(type).FirstOrDefault(item => item.Name == parts[i]);
            }

            return type == null ? null : GetProperties(type, true).FirstOrDefault(item => item.Name == parts[parts.Length - 1]);

        }

        internal IConfigValue GetValue()
        {

            return _IsItem ? Item.Value : (IConfigValue)_Property.GetValue(null);

        }

        internal ConfigMetadata GetMetadata()
        {

            return _IsItem ? Item.GetMetadata() : null;

        }

        internal object SetValue(object value)
        {

            if (_IsItem)
            {
                return Item.SetValue(value);
            }

            Store(CreateValue(ConvertEx.ChangeType(value, ValueType), null));

            return null;

        }

        internal object SetMetadata(ConfigMetadata metadata)
        {

            if (!_IsItem)
            {
                throw new InvalidOperationException($"'{Name}' is a value without metadata");
            }

            return Item.SetMetadata(metadata);

        }

        internal void Import(object value)
        {

            if (_IsItem)
            {
                Item.Import(value);
            }
            else
            {
                Store(CreateValue(value, false));
            }

        }

        internal void Reset()
        {

            if (_IsItem)
            {
                Item.Reset();
            }
            else
            {
                Store(CreateValue(null, true));
            }

        }

        object CreateValue(object value, bool? isDefault)
        {

            Type configValueType = typeof(ConfigValue<>).MakeGenericType(ValueType);

            return isDefault == true
                ? configValueType.GetProperty(nameof(ConfigValue<object>.Default)).GetValue(null)
                : Activator.CreateInstance(configValueType, value, isDefault);

        }

        void Store(object configValue)
        {

            MethodInfo setter = _Property.GetSetMethod(true);
            if (setter == null)
            {
                throw new InvalidOperationException($"'{Name}' can not be set");
            }

            setter.Invoke(null, new[] {configValue});

        }

    }

}
