/*
 * Chooses storages by position. Reads scan the storages in array order, take the first one that
 * holds the key, and fall back to a caller-supplied default. Every write and flush goes to the
 * last storage only. Values come back wrapped with a flag telling whether any storage held them,
 * while metadata is returned bare.
 */
using System;

using Torritix.Obviria.Configuration.Storage;

namespace Torritix.Obviria.Configuration.Selector
{
    /// <summary>
    /// Provides a ConfigSelector, which reads configuration only from the first matching ConfigStorage
    /// (the first ConfigStorage where the Configuration Key/Name exists) and writes configuration to the last ConfigStorage.
    /// </summary>
    public sealed class FirstReadLastWriteSelector : ConfigSelector
    {
        #region Nested types

        private delegate T GetDefault<out T>();

        private delegate TResult Translate<in TSource, out TResult>(TSource source);

        private delegate bool TryGet<T>(string fullKey, out T result);

        #endregion

        #region Constructors

        public FirstReadLastWriteSelector(params ConfigStorage[] configStorageArray) : base(configStorageArray)
        {
            
        }

        #endregion

        #region ConfigSelectorBase implementation

        /// <summary>
        /// With storages [A, B] that both hold the key, A's value is returned and B is never asked.
        /// </summary>
        internal sealed override ConfigValue<T> Get<T>(string fullKey, Func<T> getDefaultValue)
        {
            foreach (ConfigStorage storage in ConfigStorageArray)
            {
                if (storage.TryGetValue(fullKey, out T value))
                {
                    return new ConfigValue<T>(value, isDefault: false);
                }
            }

            // The default factory runs only when no storage has the key, and only then is the
            // value flagged as default.
            return new ConfigValue<T>(getDefaultValue(), isDefault: true);
        }

        internal sealed override ConfigMetadata Get(string fullKey, Func<ConfigMetadata> getDefaultMetadata)
        {
            foreach (ConfigStorage storage in ConfigStorageArray)
            {
                if (storage.TryGetMetadata(fullKey, out ConfigMetadata metadata))
                {
                    return metadata;
                }
            }

            return getDefaultMetadata();
        }

        internal override void Set<T>(string fullKey, ConfigValue<T> value)
        {
            // Earlier storages are never written, so with [A, B] a key that A holds keeps reading
            // from A after a Set stores a new value in B.
            ConfigStorageArray[ConfigStorageArray.Length-1].SetValue(fullKey, value);
        }

        internal override void Set(string fullKey, ConfigMetadata metadata)
        {
            ConfigStorageArray[ConfigStorageArray.Length-1].SetMetadata(fullKey, metadata);
        }

        /// <summary>
        /// Only the last storage is flushed, since it is the only one these methods write to.
        /// </summary>
        internal sealed override void Flush()
        {
            ConfigStorageArray[ConfigStorageArray.Length-1].Flush();
        }

        #endregion
    }
}
