using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;


namespace Torritix.Obviria.FrameworkCore.Serialization
{
    /// <summary>
    ///     Writes the entries one after the other into a stream; the names are not stored.
    /// </summary>
    public sealed class BinarySerializer : ISelfSerializer
    {

        readonly BinaryWriter _Writer;

        public BinarySerializer(Stream stream)
        {

            _Writer = new BinaryWriter(stream, Encoding.UTF8, true);

        }

        public void Write(string name, string value)
        {

            _Writer.Write(value != null);
            if (value != null)
            {
                _Writer.Write(value);
            }

            _Writer.Flush();

        }

        public void Write(string name, bool value)
        {

            _Writer.Write(value);
            _Writer.Flush();

        }

        public void Write<T>(string name, IEnumerable<T> values, Action<ISelfSerializer, string, T> writeEntry)
        {

            T[] items = values?.ToArray();

            _Writer.Write(items != null);
            if (items != null)
            {
                _Writer.Write(items.Length);
                for (int i = 0; i < items.Length; ++i)
                {
                    writeEntry(this, i.ToString(), items[i]);
                }
            }

            _Writer.Flush();

        }

    }

}
