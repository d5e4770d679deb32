// Stands in for System.Management.ManagementBaseObject (WMI, Windows only): an instance of a class of the stand-in's
// repository (Wmi/Repository.xml), of a live class (Win32_Process) or of an event; copies handed out keep a link to the
// instance they were read from, so that a method call or a refresh reaches the repository's state.
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public class ManagementBaseObject : IDisposable
    {
        internal ManagementBaseObject(string namespacePath, string className)
        {
            NamespacePath = namespacePath;
            ClassName = className;
            Source = this;
        }

        public PropertyDataCollection Properties { get; } = new PropertyDataCollection();

        public object this[string propertyName]
        {
            get => GetPropertyValue(propertyName);
            set => Properties.Set(propertyName, value);
        }

        internal string NamespacePath { get; }

        internal string ClassName { get; }

        internal ManagementBaseObject Source { get; private set; }

        public object GetPropertyValue(string propertyName)
        {
            return Properties[propertyName].Value;
        }

        public void Dispose()
        {
        }

        internal T CopyTo<T>(T copy, IList<string> propertyNames) where T : ManagementBaseObject
        {
            foreach (PropertyData property in Properties)
            {
                if (propertyNames == null || propertyNames.Contains(property.Name, StringComparer.OrdinalIgnoreCase))
                {
                    copy.Properties.Set(property.Name, CopyValue(property.Value));
                }
            }

            copy.Source = Source;
            return copy;
        }

        internal static object CopyValue(object value)
        {
            switch (value)
            {
                case ManagementBaseObject embedded:
                    return embedded.CopyTo(new ManagementBaseObject(embedded.NamespacePath, embedded.ClassName), null);
                case Array array:
                    return array.Clone();
                default:
                    return value;
            }
        }
    }
}
