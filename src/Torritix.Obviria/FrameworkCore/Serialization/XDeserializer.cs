using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace Torritix.Obviria.FrameworkCore.Serialization
{
    /// <summary>
    ///     Reads the <c>&lt;Entry Name="…"&gt;</c> children an <see cref="XSerializer" /> wrote into an element.
    /// </summary>
    public sealed class XDeserializer : ISelfDeserializer
    {

        readonly XElement _Element;

        public XDeserializer(XElement element)
        {

            _Element = element;

        }

        public string ReadString(string name)
        {

            XElement entry = Find(name);

            return entry == null || IsNull(entry) ? null : entry.Value;

        }

        public bool ReadBoolean(string name)
        {

            XElement entry = Find(name);

            return entry != null && (bool)entry;

        }

        public ICollection<T> ReadCollection<T>(string name, Func<ICollection<T>> create, Func<ISelfDeserializer, string, T> readEntry)
        {

            XElement entry = Find(name);
            if (entry == null || IsNull(entry))
            {
                return null;
            }

            ICollection<T> items = create();
            XDeserializer reader = new XDeserializer(entry);
            int count = entry.Elements(XSerializer.ENTRY).Count();
            for (int i = 0; i < count; ++i)
            {
                items.Add(readEntry(reader, i.ToString()));
            }

            return items;

        }

        /// <summary>
        ///     Reads an object that deserializes itself; default when the entry is missing or null.
        /// </summary>
        public T ReadValue<T>(string name) where T : ISelfSerializable, new()
        {

            XElement entry = Find(name);
            if (entry == null || IsNull(entry))
            {
                return default;
            }

            T value = new T();
            value.Deserialize(new XDeserializer(entry));

            return value;

        }

        XElement Find(string name)
        {

            return _Element.Elements(XSerializer.ENTRY).FirstOrDefault(item => (string)item.Attribute(XSerializer.NAME) == name);

        }

        static bool IsNull(XElement entry)
        {

            return (bool?)entry.Attribute(XSerializer.NULL) == true;

        }

    }

}
