using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;


namespace Torritix.Obviria.ServiceModel.Description
{
    /// <summary>
    ///     Lets <see cref="object" /> members and arguments carry any data contract type of the loaded assemblies:
    ///     an unknown type is written under its own contract name and read back by looking that name up
    ///     among the data contracts and public enums (and lists of them) of every loaded assembly.
    /// </summary>
    public sealed class GlobalDataContractResolver : DataContractResolver
    {

        // An array and a list of one item type share a contract name: an array travels under this mark on its namespace.
        const string _ArrayMark = "#array";

        static readonly XsdDataContractExporter _Exporter = new XsdDataContractExporter();
        static readonly ConcurrentDictionary<XmlQualifiedName, Type> _ContractTypes = new ConcurrentDictionary<XmlQualifiedName, Type>();
        static readonly HashSet<Assembly> _ScannedAssemblies = new HashSet<Assembly>();

        public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
        {

            bool isArray = type.IsArray && type != typeof(byte[]);

            if (!isArray && knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace))
            {

                return true;

            }

            XmlQualifiedName name = GetContractName(type);
            XmlDictionary dictionary = new XmlDictionary();

            typeName = dictionary.Add(name.Name);
            typeNamespace = dictionary.Add(name.Namespace + (isArray ? _ArrayMark : string.Empty));

            return true;

        }

        public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
        {

            if (typeNamespace.EndsWith(_ArrayMark))
            {

                Type list = ResolveName(typeName, typeNamespace.Substring(0, typeNamespace.Length - _ArrayMark.Length), declaredType, knownTypeResolver);

                return list != null && !list.IsArray ? list.GetGenericArguments()[0].MakeArrayType() : list;

            }

            Type type = knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null);
            XmlQualifiedName name = new XmlQualifiedName(typeName, typeNamespace);

            if (type == null && !_ContractTypes.TryGetValue(name, out type))
            {

                ScanLoadedAssemblies();
                _ContractTypes.TryGetValue(name, out type);

            }

            return type;

        }

        static void ScanLoadedAssemblies()
        {

            lock (_ScannedAssemblies)
            {

                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(_ScannedAssemblies.Add))
                {

                    Type[] types;

                    try
                    {

                        types = assembly.GetTypes();

                    }
                    catch (ReflectionTypeLoadException e)
                    {

                        types = e.Types.Where(item => item != null).ToArray();

                    }

                    foreach (Type type in types.Where(item => !item.ContainsGenericParameters && (item.IsDefined(typeof(DataContractAttribute), false) || item.IsEnum && item.IsPublic)))
                    {

                        Add(type);
                        Add(typeof(List<>).MakeGenericType(type));
                        Add(typeof(ReadOnlyCollection<>).MakeGenericType(type));

                    }

                    // A generic data contract is read back over object: DisplayableValue<T> has one contract name for every T, and a settings item's value is a DisplayableValue<object>.
                    foreach (Type type in types.Where(item => item.IsGenericTypeDefinition && item.IsDefined(typeof(DataContractAttribute), false)))
                    {

                        Add(type.MakeGenericType(type.GetGenericArguments().Select(item => typeof(object)).ToArray()));

                    }

                    // What the public interfaces' operations carry, data contract or not (009's ProcessorInformation, SystemReport, ...).
                    foreach (MethodInfo method in types.Where(item => item.IsInterface && item.IsPublic).SelectMany(item => item.GetMethods()))
                    {

                        foreach (Type type in method.GetParameters().Select(item => item.ParameterType).Append(method.ReturnType).Where(item => !item.ContainsGenericParameters && !item.IsByRef && !item.IsInterface && item != typeof(void) && item != typeof(object)))
                        {

                            // An array travels under the array mark: under the name it shares with the list of its items, the list is meant (List<string>).
                            Add(type.IsArray ? typeof(List<>).MakeGenericType(type.GetElementType()) : type);

                        }

                    }

                }

                foreach (Type type in new[] {typeof(string), typeof(int), typeof(long), typeof(bool), typeof(double), typeof(Guid)})
                {

                    Add(typeof(List<>).MakeGenericType(type));

                }

                // A System.Type member (the Source of a ClientAnnunciator message) travels as RuntimeType, rebuilt by its factory.
                Add(typeof(Type).GetType());
                Add(Type.GetType("System.UnitySerializationHolder"));

            }

        }

        static XmlQualifiedName GetContractName(Type type)
        {

            lock (_Exporter)
            {

                return _Exporter.GetSchemaTypeName(type);

            }

        }

        static void Add(Type type)
        {

            try
            {

                _ContractTypes.TryAdd(GetContractName(type), type);

            }
            catch (InvalidDataContractException)
            {

            }

        }

    }

}
