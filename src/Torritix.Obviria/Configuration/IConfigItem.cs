namespace Torritix.Obviria.Configuration
{
    /// <summary>
    ///     The untyped side of <see cref="ConfigItem{T}" />, for <see cref="ConfigManager" /> and the path statics of
    ///     <see cref="Config{TSelf}" />.
    /// </summary>
    internal interface IConfigItem
    {

        IConfigValue Value { get; }

        ConfigMetadata GetMetadata();

        object SetValue(object value);

        object SetMetadata(ConfigMetadata metadata);

        void Import(object value);

        void Reset();

    }

}
