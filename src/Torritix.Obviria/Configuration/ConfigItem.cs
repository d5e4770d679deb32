using Torritix.Obviria.FrameworkCore;


namespace Torritix.Obviria.Configuration
{
    /// <summary>
    ///     A configuration value with its metadata and the checks applied when it is set from outside.
    /// </summary>
    public sealed class ConfigItem<T> : IConfigItem
    {

        readonly ConfigScope _Scope;
        readonly string _Name;
        readonly T _DefaultValue;
        readonly ConfigMetadata _DefaultMetadata;
        readonly ConfigValidator<ConfigValue<T>> _ValueValidator;
        readonly ConfigValidator<ConfigMetadata> _MetadataValidator;

        internal ConfigItem(ConfigScope scope, string name, T defaultValue, ConfigMetadata defaultMetadata,
            ConfigValidator<ConfigValue<T>> valueValidator, ConfigValidator<ConfigMetadata> metadataValidator)
        {

            _Scope = scope;
            _Name = name;
            _DefaultValue = defaultValue;
            _DefaultMetadata = defaultMetadata;
            _ValueValidator = valueValidator;
            _MetadataValidator = metadataValidator;

        }

        public ConfigValue<T> Value
        {
            get => _Scope.GetValue(_Name, _DefaultValue);
            set => _Scope.SetValue(_Name, value);
        }

        public ConfigMetadata Metadata
        {
            get => GetMetadata();
            set => _Scope.SetMetadata(_Name, value);
        }

        public T GetValue()
        {

            return Value;

        }

        public object SetValue(T value)
        {

            return ((IConfigItem)this).SetValue(value);

        }

        public ConfigMetadata GetMetadata()
        {

            return _Scope.GetMetadata(_Name, _DefaultMetadata);

        }

        IConfigValue IConfigItem.Value => Value;

        object IConfigItem.SetValue(object value)
        {

            ConfigValue<T> configValue = (T)ConvertEx.ChangeType(value, typeof(T));

            object result = null;
            bool isValid = true;
            if (_ValueValidator != null)
            {
                result = _ValueValidator.Validate(configValue, out isValid);
            }

            if (isValid)
            {
                Value = configValue;
            }

            return result;

        }

        object IConfigItem.SetMetadata(ConfigMetadata metadata)
        {

            object result = null;
            bool isValid = true;
            if (_MetadataValidator != null)
            {
                result = _MetadataValidator.Validate(metadata, out isValid);
            }

            if (isValid)
            {
                _Scope.SetMetadata(_Name, metadata);
            }

            return result;

        }

        void IConfigItem.Import(object value)
        {

            Value = new ConfigValue<T>((T)value, false);

        }

        void IConfigItem.Reset()
        {

            Value = ConfigValue<T>.Default;
            _Scope.SetMetadata(_Name, null);

        }

    }

}
