using System;

namespace Torritix.Obviria.Configuration.Storage
{
    /// <summary>
    /// Provides an abstract configuration storage, which can take the data from any medium,
    /// e.g. from the sql/db, xml, or registry.
    /// The information is stored per the standard .NET Configuration notation, e.g. Section/Key/SubKey => Value
    /// in the underlying storage. 
    /// </summary>
    public abstract class ConfigStorage
    {
        /// <summary>
        /// The internal constructor limits concrete storages to this assembly.
        /// </summary>
        internal ConfigStorage()
        {
        }

        internal bool TryGetValue<T>(string fullKey, out T value) =>
            DoTryGetValue(fullKey, out value);

        internal void SetValue<T>(string fullKey, ConfigValue<T> value)
        {
            // The type check runs even when the value is default, so an unsupported type throws
            // before any removal.
            if (!CanStore<T>())
            {
                throw new ArgumentException($"Unable to store '{typeof(T).FullName}' type in the '{GetType().Name}'");
            }

            // A null IsDefault counts as not default, so the value is written. A default value
            // removes the key instead, and reads then fall through to the next storage or the
            // default.
            if (!((IConfigValue)value).IsDefault.GetValueOrDefault())
            {
                DoSetValue(fullKey, (T)value);
            }
            else
            {
                DoRemoveValue(fullKey);
            }
        }

        internal bool TryGetMetadata(string fullKey, out ConfigMetadata metadata) =>
            DoTryGetMetadata(fullKey, out metadata);

        internal void SetMetadata(string fullKey, ConfigMetadata metadata)
        {
            // Null metadata deletes the stored entry rather than storing a null.
            if (metadata != null)
            {
                DoSetMetadata(fullKey, metadata);
            }
            else
            {
                DoRemoveMetadata(fullKey);
            }
        }

        internal abstract void Flush();

        protected abstract bool CanStore<T>();
        
        protected abstract bool DoTryGetValue<T>(string fullKey, out T value);
        protected abstract void DoSetValue<T>(string fullKey, T value);
        protected abstract void DoRemoveValue(string fullKey);

        protected abstract bool DoTryGetMetadata(string fullKey, out ConfigMetadata metadata);
        protected abstract void DoSetMetadata(string fullKey, ConfigMetadata metadata);
        protected abstract void DoRemoveMetadata(string fullKey);
    }
}
