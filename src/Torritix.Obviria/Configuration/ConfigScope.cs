using Torritix.Obviria.Configuration.Selector;


namespace Torritix.Obviria.Configuration
{
    /// <summary>
    ///     Where the items of one configuration class live: its selector and the key prefix of its items
    ///     (<c>\Root\Nested</c>).
    /// </summary>
    internal sealed class ConfigScope
    {

        readonly string _Prefix;

        internal ConfigScope(ConfigSelector selector, string prefix)
        {

            Selector = selector;
            _Prefix = prefix;

        }

        internal ConfigSelector Selector { get; }

        internal ConfigValue<T> GetValue<T>(string name, T defaultValue)
        {

            return Selector.Get(GetKey(name), () => defaultValue);

        }

        internal void SetValue<T>(string name, ConfigValue<T> value)
        {

            lock (Selector)
            {
                Selector.Set(GetKey(name), value);
                Selector.Flush();
            }

        }

        internal ConfigMetadata GetMetadata(string name, ConfigMetadata defaultMetadata)
        {

            return Selector.Get(GetKey(name), () => defaultMetadata);

        }

        internal void SetMetadata(string name, ConfigMetadata metadata)
        {

            lock (Selector)
            {
                Selector.Set(GetKey(name), metadata);
                Selector.Flush();
            }

        }

        string GetKey(string name)
        {

            return _Prefix + "\\" + name;

        }

    }

}
