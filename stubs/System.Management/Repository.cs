// Part of the stand-in for WMI (System.Management): the classes and instances this machine is taken to have, read once
// per process from the repository file (Wmi/Repository.xml beside System.Management.dll, or the file that the environment
// variable WMI_REPOSITORY names); method calls change the instances read from it for the rest of the process. A class
// may declare its properties (<Property Name="…" Type="…" /> in the class), which an event of it has, null if not given.
// Win32_Process instances are not stored: they are read from this machine's process list (ProcessList).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace System.Management
{
    internal static class Repository
    {
        private static readonly Dictionary<string, Func<List<ManagementBaseObject>>> _LiveClasses = new Dictionary<string, Func<List<ManagementBaseObject>>>(StringComparer.OrdinalIgnoreCase)
        {
            [@"root\cimv2:Win32_Process"] = ProcessList.GetInstances,
        };
        private static readonly Lazy<Dictionary<string, XElement>> _Classes = new Lazy<Dictionary<string, XElement>>(Load);
        private static readonly Dictionary<string, List<ManagementBaseObject>> _Instances = new Dictionary<string, List<ManagementBaseObject>>(StringComparer.OrdinalIgnoreCase);

        // The code base, not the location: a test runner that shadow-copies the assembly leaves the Wmi folder behind.
        internal static string Folder { get; } = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Repository).Assembly.CodeBase).LocalPath), "Wmi");

        internal static string FilePath => Environment.GetEnvironmentVariable("WMI_REPOSITORY") ?? Path.Combine(Folder, "Repository.xml");

        internal static void CheckNamespace(string namespacePath)
        {
            if (!_Classes.Value.Keys.Any(k => k.StartsWith(namespacePath + ":", StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException($"Invalid namespace \"{namespacePath}\"");
            }
        }

        internal static List<ManagementBaseObject> GetInstances(string namespacePath, string className)
        {
            string key = GetClass(namespacePath, className).Key;
            if (_LiveClasses.TryGetValue(key, out var live))
            {
                return live();
            }

            lock (_Instances)
            {
                return _Instances[key].ToList();
            }
        }

        internal static XElement GetMethod(string namespacePath, string className, string methodName)
        {
            return GetClass(namespacePath, className).Value.Elements("Method").FirstOrDefault(m => methodName.Equals((string)m.Attribute("Name"), StringComparison.OrdinalIgnoreCase))
                ?? throw new InvalidOperationException($"Invalid method \"{className}.{methodName}\"");
        }

        internal static ManagementBaseObject ReadInstance(XElement instance, string namespacePath)
        {
            var result = new ManagementObject(namespacePath, (string)instance.Attribute("Class"));
            foreach (XElement property in instance.Elements("Property"))
            {
                string type = (string)property.Attribute("Type") ?? "string";
                result[(string)property.Attribute("Name")] = type.EndsWith("[]")
                    ? ReadArray(property.Elements("Item").ToList(), type.Substring(0, type.Length - 2), namespacePath)
                    : ReadValue(property, type, namespacePath);
            }

            return result;
        }

        /// <summary>
        ///     An event dropped in the event folder, as WMI gives it: with each property that its class declares (a
        ///     <c>&lt;Property&gt;</c> of the class in the repository), null where the event gives none.
        /// </summary>
        internal static ManagementBaseObject ReadEvent(XElement instance, string namespacePath)
        {
            ManagementBaseObject result = ReadInstance(instance, namespacePath);
            var declared = _Classes.Value.Where(c => c.Key.EndsWith(":" + result.ClassName, StringComparison.OrdinalIgnoreCase)
                && (namespacePath == "" || c.Key.StartsWith(namespacePath + ":", StringComparison.OrdinalIgnoreCase)));
            foreach (string name in declared.SelectMany(c => c.Value.Elements("Property")).Select(p => (string)p.Attribute("Name")))
            {
                if (result.Properties.Find(name) == null)
                {
                    result[name] = null;
                }
            }

            return result;
        }

        private static KeyValuePair<string, XElement> GetClass(string namespacePath, string className)
        {
            CheckNamespace(namespacePath);
            string key = namespacePath + ":" + className;
            return _Classes.Value.TryGetValue(key, out XElement element)
                ? new KeyValuePair<string, XElement>(key, element)
                : throw new InvalidOperationException($"Invalid class \"{className}\"");
        }

        private static Dictionary<string, XElement> Load()
        {
            var classes = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
            foreach (XElement ns in XDocument.Load(FilePath).Root.Elements("Namespace"))
            {
                string namespacePath = ManagementScope.Normalize((string)ns.Attribute("Name"));
                foreach (XElement cls in ns.Elements("Class"))
                {
                    string key = namespacePath + ":" + (string)cls.Attribute("Name");
                    classes[key] = cls;
                    _Instances[key] = cls.Elements("Instance").Select(i =>
                    {
                        i.SetAttributeValue("Class", (string)cls.Attribute("Name"));
                        return ReadInstance(i, namespacePath);
                    }).ToList();
                }
            }

            return classes;
        }

        private static Array ReadArray(List<XElement> items, string type, string namespacePath)
        {
            var values = items.Select(i => ReadValue(i, type, namespacePath)).ToList();
            var array = Array.CreateInstance(type == "object" ? typeof(ManagementBaseObject) : ClrType(type), values.Count);
            for (int i = 0; i < values.Count; i++)
            {
                array.SetValue(values[i], i);
            }

            return array;
        }

        private static object ReadValue(XElement element, string type, string namespacePath)
        {
            if (element.Attribute("Null") != null)
            {
                return null;
            }

            return type == "object"
                ? ReadInstance(element.Element("Instance"), namespacePath)
                : Convert.ChangeType(element.Value, ClrType(type), CultureInfo.InvariantCulture);
        }

        private static Type ClrType(string cimType)
        {
            switch (cimType)
            {
                case "boolean": return typeof(bool);
                case "uint8": return typeof(byte);
                case "sint8": return typeof(sbyte);
                case "uint16": return typeof(ushort);
                case "sint16": return typeof(short);
                case "uint32": return typeof(uint);
                case "sint32": return typeof(int);
                case "uint64": return typeof(ulong);
                case "sint64": return typeof(long);
                case "real32": return typeof(float);
                case "real64": return typeof(double);
                case "char16": return typeof(char);
                case "string":
                case "datetime": return typeof(string);
                default: throw new InvalidOperationException($"Unknown CIM type \"{cimType}\"");
            }
        }
    }
}
