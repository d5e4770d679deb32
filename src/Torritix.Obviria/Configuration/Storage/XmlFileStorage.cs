using System.IO;
using System.Xml.Linq;

using Torritix.Obviria.FrameworkCore.ObjectExtension;
using Torritix.Obviria.FrameworkCore.Reflection;
using Torritix.Obviria.FrameworkCore.Serialization;


namespace Torritix.Obviria.Configuration.Storage
{
    /// <summary>
    ///     Provides a ConfigStorage, which stores the configuration key/value pairs in an XML file laid out like an
    ///     AppConfig file (<c>Configuration/Group/Property</c>); the metadata sits in the property's <c>Metadata</c>
    ///     element. The file is read on first use and written on each flush.
    /// </summary>
    public sealed class XmlFileStorage : ConfigStorage
    {

        const string METADATA = "Metadata";
        const string TYPE = "Type";

        readonly string _Path;
        readonly object _Lock = new object();
        XDocument _Document;
        bool _IsChanged;

        public XmlFileStorage(string path)
        {

            _Path = path;

        }

        XElement Root
        {
            get
            {

                if (_Document == null)
                {
                    _Document = File.Exists(_Path) ? XDocument.Load(_Path) : new XDocument(new XElement(XmlConfigFormat.CONFIGURATION));
                }

                return _Document.Root;

            }
        }

        internal override void Flush()
        {

            lock (_Lock)
            {
                if (!_IsChanged)
                {
                    return;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_Path)));
                _Document.Save(_Path);
                _IsChanged = false;
            }

        }

        protected override bool CanStore<T>()
        {

            return XmlConfigFormat.CanStore(typeof(T));

        }

        protected override bool DoTryGetValue<T>(string fullKey, out T value)
        {

            lock (_Lock)
            {
                XElement property = XmlConfigFormat.FindProperty(Root, fullKey, false);
                if (property == null || !XmlConfigFormat.HasValue(property))
                {
                    value = default;
                    return false;
                }

                value = (T)XmlConfigFormat.ReadValue(property, typeof(T));

                return true;
            }

        }

        protected override void DoSetValue<T>(string fullKey, T value)
        {

            lock (_Lock)
            {
                XmlConfigFormat.WriteValue(XmlConfigFormat.FindProperty(Root, fullKey, true), value);
                _IsChanged = true;
            }

        }

        protected override void DoRemoveValue(string fullKey)
        {

            lock (_Lock)
            {
                XElement property = XmlConfigFormat.FindProperty(Root, fullKey, false);
                if (property != null)
                {
                    XmlConfigFormat.RemoveValue(property);
                    RemoveIfEmpty(property);
                    _IsChanged = true;
                }
            }

        }

        protected override bool DoTryGetMetadata(string fullKey, out ConfigMetadata metadata)
        {

            lock (_Lock)
            {
                XElement element = XmlConfigFormat.FindProperty(Root, fullKey, false)?.Element(METADATA);
                if (element == null)
                {
                    metadata = null;
                    return false;
                }

                metadata = (ConfigMetadata)ActivatorEx.CreateInstance(TypeEx.GetType((string)element.Attribute(TYPE)));
                metadata.Deserialize(new XDeserializer(element));

                return true;
            }

        }

        protected override void DoSetMetadata(string fullKey, ConfigMetadata metadata)
        {

            lock (_Lock)
            {
                XElement property = XmlConfigFormat.FindProperty(Root, fullKey, true);
                property.Elements(METADATA).Remove();

                XElement element = new XElement(METADATA, new XAttribute(TYPE, metadata.GetType().GetAssemblyQualifiedNameCached()));
                metadata.Serialize(new XSerializer(element));
                property.Add(element);
                _IsChanged = true;
            }

        }

        protected override void DoRemoveMetadata(string fullKey)
        {

            lock (_Lock)
            {
                XElement property = XmlConfigFormat.FindProperty(Root, fullKey, false);
                if (property != null)
                {
                    property.Elements(METADATA).Remove();
                    RemoveIfEmpty(property);
                    _IsChanged = true;
                }
            }

        }

        static void RemoveIfEmpty(XElement property)
        {

            if (!property.HasElements)
            {
                property.Remove();
            }

        }

    }

}
