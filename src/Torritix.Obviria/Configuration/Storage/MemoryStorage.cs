using System.Collections.Generic;


namespace Torritix.Obviria.Configuration.Storage
{
    /// <summary>
    ///     Keeps the values of a configuration class that no storage was configured for, for the life of the process.
    /// </summary>
    internal sealed class MemoryStorage : ConfigStorage
    {

        readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
        readonly Dictionary<string, ConfigMetadata> _Metadata = new Dictionary<string, ConfigMetadata>();

        internal override void Flush()
        {
        }

        protected override bool CanStore<T>()
        {

            return true;

        }

        protected override bool DoTryGetValue<T>(string fullKey, out T value)
        {

            lock (_Values)
            {
                bool found = _Values.TryGetValue(fullKey, out object boxedValue);
                value = found ? (T)boxedValue : default;

                return found;
            }

        }

        protected override void DoSetValue<T>(string fullKey, T value)
        {

            lock (_Values)
            {
                _Values[fullKey] = value;
            }

        }

        protected override void DoRemoveValue(string fullKey)
        {

            lock (_Values)
            {
                _Values.Remove(fullKey);
            }

        }

        protected override bool DoTryGetMetadata(string fullKey, out ConfigMetadata metadata)
        {

            lock (_Metadata)
            {
                return _Metadata.TryGetValue(fullKey, out metadata);
            }

        }

        protected override void DoSetMetadata(string fullKey, ConfigMetadata metadata)
        {

            lock (_Metadata)
            {
                _Metadata[fullKey] = metadata;
            }

        }

        protected override void DoRemoveMetadata(string fullKey)
        {

            lock (_Metadata)
            {
                _Metadata.Remove(fullKey);
            }

        }

    }

}
