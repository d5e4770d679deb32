using System;
using System.Collections.Generic;


namespace Torritix.Obviria.FrameworkCore.Serialization
{
    /// <summary>
    ///     Writes named entries; an <see cref="ISelfDeserializer" /> of the same kind reads them back in the same order.
    /// </summary>
    public interface ISelfSerializer
    {

        void Write(string name, string value);

        void Write(string name, bool value);

        /// <summary>
        ///     Writes a collection (or its absence when <paramref name="values" /> is null); each item is written by
        ///     <paramref name="writeEntry" /> under its index as name.
        /// </summary>
        void Write<T>(string name, IEnumerable<T> values, Action<ISelfSerializer, string, T> writeEntry);

    }

}
