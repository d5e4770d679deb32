// Stands in for System.Management.ManagementObjectCollection (WMI, Windows only): the instances a query or class answered,
// each a copy of the repository's (or live) instance with the selected properties only.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> _Objects;

        internal ManagementObjectCollection(IEnumerable<ManagementBaseObject> instances, IList<string> propertyNames)
        {
            _Objects = instances.Select(i => (ManagementBaseObject)i.CopyTo(new ManagementObject(i.NamespacePath, i.ClassName), propertyNames)).ToList();
        }

        public int Count => _Objects.Count;

        public IEnumerator<ManagementBaseObject> GetEnumerator()
        {
            return _Objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }
    }
}
