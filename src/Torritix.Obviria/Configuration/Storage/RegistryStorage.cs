/*
 * Binds RegistryStorageBase to the local registry. The three registry primitives forward the
 * composite path to the Registry helper in FrameworkCore.Storage, and all type mapping stays in
 * the base class.
 */
using Microsoft.Win32;

using Reg = Torritix.Obviria.FrameworkCore.Storage.Registry;

namespace Torritix.Obviria.Configuration.Storage
{
    /// <summary>
    /// Provides a ConfigStorage, which stores the configuration key/value pairs in the local registry.
    /// </summary>
    public sealed class RegistryStorage : RegistryStorageBase
    {
        static RegistryStorage()
        {
            
        }
        
        public RegistryStorage(string rootKey) : base(rootKey)
        {

        }

        protected override object GetRegistryValue(string compositePath, object defaultValue) =>
            Reg.GetValue(compositePath, defaultValue);

        /// <summary>
        /// LocalRegistryValueKind uses the same numbers as RegistryValueKind (String 1, Binary 3,
        /// DWord 4, MultiString 7, QWord 11), so the plain cast keeps the kind.
        /// </summary>
        protected override void SetRegistryValue(string compositePath, object value, LocalRegistryValueKind valueType) =>
            Reg.SetValue(compositePath, value, (RegistryValueKind)valueType);

        protected override void DeleteRegistryValue(string compositePath) =>
            Reg.DeleteValue(compositePath);
    }
}
