/*
 * Exception that RegistryStorageBase throws when a stored registry value has a shape the requested
 * type cannot take; each constructor passes its arguments to the base.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Torritix.Obviria.Configuration.Storage
{
    [ExcludeFromCodeCoverage]
    public class StorageIntegrityException : ConfigurationException
    {
        #region Constructors

        public StorageIntegrityException() { }

        public StorageIntegrityException(String message) : base(message) { }

        public StorageIntegrityException(String message, Exception innerException) : base(message, innerException) { }

        #endregion  
    }
}
