using System;
using System.Collections.Generic;
using System.IO;
using System.Text;


namespace Torritix.Obviria.FrameworkCore.Serialization
{
    /// <summary>
    ///     Reads the entries a <see cref="BinarySerializer" /> wrote, in the same order.
    /// </summary>
    public sealed class BinaryDeserializer : ISelfDeserializer
    {

        readonly BinaryReader _Reader;

        public BinaryDeserializer(Stream stream)
        {

            _Reader = new BinaryReader(stream, Encoding.UTF8, true);

        }

        public string ReadString(string name)
        {

            return _Reader.ReadBoolean() ? _Reader.ReadString() : null;

        }

        public bool ReadBoolean(string name)
        {

            return _Reader.ReadBoolean();

        }

        public ICollection<T> ReadCollection<T>(string name, Func<ICollection<T>> create, Func<ISelfDeserializer, string, T> readEntry)
        {

            if (!_Reader.ReadBoolean())
            {
                return null;
            }

            ICollection<T> items = create();
            int count = _Reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                items.Add(readEntry(this, i.ToString()));
            }

            return items;

        }

    }

}
