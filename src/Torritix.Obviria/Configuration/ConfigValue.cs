namespace Torritix.Obviria.Configuration
{
    /// <summary>
    ///     A configuration value and whether it is the default one; converts to and from <typeparamref name="T" />.
    /// </summary>
    public struct ConfigValue<T> : IConfigValue
    {

        readonly T _Value;
        readonly bool? _IsDefault;

        public ConfigValue(T value, bool? isDefault = null)
        {

            _Value = value;
            _IsDefault = isDefault;

        }

        /// <summary>
        ///     The value that resets a setting to its default (it is removed from the storage).
        /// </summary>
        public static ConfigValue<T> Default => new ConfigValue<T>(default, true);

        /// <summary>
        ///     The value.
        /// </summary>
        public T Value => _Value;

        bool? IConfigValue.IsDefault => _IsDefault;

        object IConfigValue.Value => _Value;

        public override string ToString()
        {

            return _Value?.ToString() ?? string.Empty;

        }

        public static implicit operator ConfigValue<T>(T value)
        {

            return new ConfigValue<T>(value);

        }

        public static implicit operator T(ConfigValue<T> value)
        {

            return value._Value;

        }

    }

}
