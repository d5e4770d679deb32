// Stands in for System.Management.PropertyDataCollection (WMI, Windows only): the properties of an instance, found by
// name whatever the letter case, as WMI does.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> _Properties = new List<PropertyData>();

        public int Count => _Properties.Count;

        public PropertyData this[string propertyName] => Find(propertyName) ?? throw new ArgumentException("Not found", propertyName);

        public IEnumerator GetEnumerator()
        {
            return _Properties.GetEnumerator();
        }

        internal PropertyData Find(string propertyName)
        {
            return _Properties.Find(p => String.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
        }

        internal void Set(string propertyName, object value)
        {
            var property = Find(propertyName);
            if (property == null)
            {
                _Properties.Add(new PropertyData(propertyName, value));
            }
            else
            {
                property.Value = value;
            }
        }
    }
}
