using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace Torritix.Obviria.FrameworkCore.Serialization
{
    /// <summary>
    ///     Writes each entry as an <c>&lt;Entry Name="…"&gt;</c> child of the given element.
    /// </summary>
    public sealed class XSerializer : ISelfSerializer
    {

        internal const string ENTRY = "Entry";
        internal const string NAME = "Name";
        internal const string NULL = "Null";

        readonly XElement _Element;

        public XSerializer(XElement element)
        {

            _Element = element;

        }

        public void Write(string name, string value)
        {

            _Element.Add(value != null ? new XElement(ENTRY, new XAttribute(NAME, name), value) : CreateNull(name));

        }

        public void Write(string name, bool value)
        {

            _Element.Add(new XElement(ENTRY, new XAttribute(NAME, name), value));

        }

        public void Write<T>(string name, IEnumerable<T> values, Action<ISelfSerializer, string, T> writeEntry)
        {

            if (values == null)
            {
                _Element.Add(CreateNull(name));
                return;
            }

            XElement entry = new XElement(ENTRY, new XAttribute(NAME, name));
            XSerializer items = new XSerializer(entry);
            int index = 0;
            foreach (T value in values.ToArray())
            {
                writeEntry(items, (index++).ToString(), value);
            }

            _Element.Add(entry);

        }

        /// <summary>
        ///     Writes an object that serializes itself, inside an entry of its own.
        /// </summary>
        public void Write<T>(string name, T value) where T : ISelfSerializable
        {

            if (value == null)
            {
                _Element.Add(CreateNull(name));
                return;
            }

            XElement entry = new XElement(ENTRY, new XAttribute(NAME, name));
            value.Serialize(new XSerializer(entry));
            _Element.Add(entry);

        }

        static XElement CreateNull(string name)
        {

            return new XElement(ENTRY, new XAttribute(NAME, name), new XAttribute(NULL, true));

        }

    }

}
