/*
 * Base for strategies that decide which of several ConfigStorage instances a configuration key is
 * read from and written to. The constructor requires at least one storage, and subclasses supply
 * typed value and metadata get/set plus Flush.
 */
using System;

using Torritix.Obviria.Configuration.Storage;

namespace Torritix.Obviria.Configuration.Selector
{
    public abstract class ConfigSelector
    {
        public ConfigStorage[] ConfigStorageArray { get; }

        internal ConfigSelector(params ConfigStorage[] configStorageArray)
        {
            // An empty array throws here, so subclasses can index the first or last storage
            // without a length check.
            if (configStorageArray.Length == 0)
            {
                throw new ArgumentException("At least one ConfigStorage must be specified");
            }

            ConfigStorageArray = configStorageArray;
        }
        
        internal abstract ConfigValue<T> Get<T>(string fullKey, Func<T> getDefaultValue);
        internal abstract void Set<T>(string fullKey, ConfigValue<T> value);

        internal abstract ConfigMetadata Get(string fullKey, Func<ConfigMetadata> getDefaultMetadata);
        internal abstract void Set(string fullKey, ConfigMetadata metadata);
        
        internal abstract void Flush();
    }
}
