using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using System.Xml;


namespace Torritix.Obviria.ServiceModel.Description
{
    /// <summary>
    ///     Serializes the messages of an operation with the <see cref="GlobalDataContractResolver" />.
    /// </summary>
    internal sealed class GlobalDataContractSerializerOperationBehavior : DataContractSerializerOperationBehavior
    {

        public GlobalDataContractSerializerOperationBehavior(OperationDescription operation) : base(operation)
        {

            DataContractResolver = new GlobalDataContractResolver();

        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {

            return new DataContractSerializer(type, name, ns, knownTypes, MaxItemsInObjectGraph, IgnoreExtensionDataObject, false, DataContractSurrogate, DataContractResolver);

        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {

            return new DataContractSerializer(type, name, ns, knownTypes, MaxItemsInObjectGraph, IgnoreExtensionDataObject, false, DataContractSurrogate, DataContractResolver);

        }

    }

}
